/*
 * Builds an animation from a parsed KML tree. Each channel entry names a node by id and carries
 * packed keyframe bytes. Those bytes are unpacked into keyframe objects and stored at that node's
 * index in a channel array sized to the model's node list. Nodes without a channel entry keep a
 * null slot.
 */
using System;
using Microsoft.Xna.Framework;

namespace Snippets
{
	class DorrarenAnimationChannel
	{
		public DorrarenNode node;
		public DorrarenKeyframe[] keyframes;
	}

	public class DorrarenAnimation
	{
		public DorrarenModel parentModel;
		public int animID;
		public string name;
		public float startTime;
		public float endTime;
		public float defaultSpeed = 1.0f;
		public bool defaultLooped;

		internal DorrarenAnimationChannel[] channelList;

		static DorrarenKeyframe[] bytesToKeyframeArray(byte[] data)
		{
			// Each keyframe is 11 floats of 4 bytes: time, scale XYZ, rotation XYZW and
			// translation XYZ. A length of 88 gives two keyframes; a length of 90 throws.
			if (data.Length % (11 * 4) != 0)
			{
				throw new Exception("Keyframe data error%");
			}

			// The length is a whole number of 44-byte keyframes, checked above.
			int frames = data.Length / (11 * 4);
			float[] fdata = new float[data.Length / 4];
			// BlockCopy copies the raw bytes into the float array, so the floats are read in the
			// machine's byte order.
			Buffer.BlockCopy(data, 0, fdata, 0, data.Length);

			DorrarenKeyframe[] kfs = new DorrarenKeyframe[frames];
			for (int i = 0; i < frames; i++)
			{
				kfs[i] = new DorrarenKeyframe();
				int index = 11 * i;
				kfs[i].time = fdata[index + 0];
				kfs[i].scale.X = fdata[index + 1];
				kfs[i].scale.Y = fdata[index + 2];
				kfs[i].scale.Z = fdata[index + 3];
				kfs[i].rotation.X = fdata[index + 4];
				kfs[i].rotation.Y = fdata[index + 5];
				kfs[i].rotation.Z = fdata[index + 6];
				kfs[i].rotation.W = fdata[index + 7];
				kfs[i].translation.X = fdata[index + 8];
				kfs[i].translation.Y = fdata[index + 9];
				kfs[i].translation.Z = fdata[index + 10];
			}
			return kfs;
		}

		public static DorrarenAnimation createFromKMLTree(KMLTree inAnim, DorrarenModel _parentModel)
		{
			DorrarenAnimation anim = new DorrarenAnimation();
			// The ID starts at -1 here; nothing in this method assigns another one.
			anim.animID = -1;
			anim.parentModel = _parentModel;
			anim.name = inAnim.getString("name", "");
			anim.startTime = inAnim.getFloat("start", 0f);
			anim.endTime = inAnim.getFloat("end", 1f);

			DorrarenNode[] nl = _parentModel.getNodeList();
			// The array has one slot per model node, so a channel's id indexes both this array and
			// the node list.
			anim.channelList = new DorrarenAnimationChannel[nl.Length];

			foreach (KMLTree chann in inAnim.findAll("channel"))
			{
				int id = chann.getInt("id", -1);
				if (id == -1)
				{
					throw new Exception("Animation data error");
				}

				byte[] data = chann.getBytes("kd");
				anim.channelList[id] = new DorrarenAnimationChannel();
				anim.channelList[id].node = nl[id];
				anim.channelList[id].keyframes = bytesToKeyframeArray(data);
			}

			return anim;
		}
	}
}
