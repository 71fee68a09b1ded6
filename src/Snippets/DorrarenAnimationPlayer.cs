using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Vector3 = Microsoft.Xna.Framework.Vector3;
using Quaternion = Microsoft.Xna.Framework.Quaternion;
using Matrix = Microsoft.Xna.Framework.Matrix;

namespace Snippets
{
	internal class BoneStatus
	{
		// In case we use modelnames (to implement in case we use a intra-creature structure)
		public string name;

		// Interpolated values
		public Vector3 scale;
		public Quaternion rotation;
		public Vector3 translation;

		// Animation streaming data (oversimplified version)
		public DorrarenAnimationChannel currentChannel;
		public int currentKeyframe, nextKeyframe;

		public void getTransform(out Matrix mat)
		{
			Matrix scaleMat = new Matrix();
			Matrix.CreateScale(ref scale, out scaleMat);
			
			Matrix rotMat;
			Matrix.CreateFromQuaternion(ref rotation, out rotMat);

			Matrix transMat;
			Matrix.CreateTranslation(ref translation, out transMat);

			// Order: SRT
			mat = scaleMat * rotMat * transMat;
		}

		public void reset(DorrarenAnimationChannel channel, DorrarenNode node)
		{
			currentChannel = channel;

			// A bone with no channel, or with no keyframes, is given the identity pose; the node's
			// own keyframe values are overwritten straight away.
			if (channel == null || channel.keyframes.Length == 0)
			{
				currentKeyframe = -1;
				nextKeyframe = -1;

				scale = node.keyframe.scale;
				rotation = node.keyframe.rotation;
				translation = node.keyframe.translation;

				// Just to make sure that the animation is never 0-sized
				scale = Vector3.One;
				rotation = Quaternion.Identity;
				translation = Vector3.Zero;
			}
			else
			{
				// currentKeyframe and nextKeyframe mark the segment being interpolated, and
				// nextKeyframe is always currentKeyframe+1.
				currentKeyframe = 0;
				nextKeyframe = 1;

				scale = channel.keyframes[0].scale;
				rotation = channel.keyframes[0].rotation;
				translation = channel.keyframes[0].translation;
			}
		}

		void setKeyframe(DorrarenKeyframe kf)
		{
			scale = kf.scale;
			rotation = kf.rotation;
			translation = kf.translation;
		}

		public void setTime(float time)
		{
			if (currentChannel == null) { return; }
			if (currentChannel.keyframes.Length <= 0) { return; }

			// Times outside the keyframe range clamp to the first or last keyframe, and this also
			// covers a channel with only one keyframe.
			if (time <= currentChannel.keyframes[0].time)
			{
				this.setKeyframe(currentChannel.keyframes[0]);
				return;
			}

			if (time >= currentChannel.keyframes[currentChannel.keyframes.Length - 1].time)
			{
				this.setKeyframe(currentChannel.keyframes[currentChannel.keyframes.Length - 1]);
				return;
			}

			// Going back in time, for example after a loop wraps, restarts the forward scan from
			// the first segment.
			if (time < currentChannel.keyframes[currentKeyframe].time)
			{
				currentKeyframe = 0;
				nextKeyframe = 1;
			}


			// This scan stops at the last keyframe, because times at or past the end have already
			// been handled above.
			while (time > currentChannel.keyframes[nextKeyframe].time)
			{
				currentKeyframe++; nextKeyframe++;
			}

			if (time == currentChannel.keyframes[currentKeyframe].time)
			{
				this.setKeyframe(currentChannel.keyframes[currentKeyframe]);
				return;
			}

			DorrarenKeyframe s = currentChannel.keyframes[currentKeyframe];
			DorrarenKeyframe e = currentChannel.keyframes[nextKeyframe];

			// Example: s.time=1, e.time=3, time=2 gives a progress of 0.5, so the bone is halfway
			// between the two keys.
			float progress = ((time - s.time) / (e.time - s.time));
			scale = Microsoft.Xna.Framework.Vector3.Lerp(s.scale, e.scale, progress);
			rotation = Microsoft.Xna.Framework.Quaternion.Slerp(s.rotation, e.rotation, progress);
			translation = Microsoft.Xna.Framework.Vector3.Lerp(s.translation, e.translation, progress);
		}
	}

	/// <summary>
	/// Serves as the most common animation set for a model
	/// </summary>
	public class DorrarenAnimationPlayer
	{
		public bool isType(int type)
		{
			return this.animationID == type;
		}

		DorrarenModel model;

		DorrarenAnimation anim;
		float currentTime;
		float previousTime;
		bool loopAnimation;
		float currentCalculatedBoneTime;
		int numLoops;

		BoneStatus[] boneStatus;
		Matrix[] worldTransforms; // Cached values than can be reused next render of the mesh
		
		// For animation mapping
		string animationName;
		int animationID;
		bool copiedParameters;

		public DorrarenAnimationPlayer(DorrarenModel parentModel)
		{
			this.model = parentModel;
			// There is one BoneStatus and one world transform per model node, indexed the same way
			// as the node list.
			boneStatus = new BoneStatus[parentModel.getNodeList().Length];
			for (int i = 0; i < boneStatus.Length; ++i)
			{
				boneStatus[i] = new BoneStatus();
				boneStatus[i].name = parentModel.getNodeList()[i].name;
			}

			worldTransforms = new Matrix[parentModel.getNodeList().Length];

			currentCalculatedBoneTime = -1;
			// The first animation by index is the default; if it is missing, setAnimation leaves
			// the player without an animation.
			this.setAnimation(model.getAnimationByIndex(0));
		}

		public bool timePassedThisFrame(float time)
		{
			// With no wrap this frame, a time counts when it lies in (previousTime, currentTime].
			if (currentTime >= previousTime)
			{
				if (previousTime < time && currentTime >= time)
					return true;
				return false;
			}
			else
			{
				if (!loopAnimation) { return false; }
				
				// After a loop wraps, the current time and any event time up to it are moved
				// forward one period, so the check works on a continuous timeline. Example: start
				// 0, end 2, prev 1.8, current 0.1 becomes 2.1, so an event at 0.05 counts as 2.05.
				float prevTimeRel = previousTime;
				float currentTimeRel = currentTime + (anim.endTime - anim.startTime);
				if (time <= currentTime)
					time += (anim.endTime - anim.startTime);

				if (prevTimeRel < time && currentTimeRel >= time)
					return true;
				return false;
			}
		}

		public DorrarenModel getModel()
		{
			return model;
		}

		public int getNumLoops()
		{
			return numLoops;
		}

		public DorrarenAnimationPlayer setAnimation(DorrarenAnimation _anim)
		{
			if (_anim == null) { return this; }
			anim = _anim;
			previousTime = anim.startTime;
			currentTime = anim.startTime;
			loopAnimation = _anim.defaultLooped;
			animationName = anim.name;
			animationID = anim.animID;
			numLoops = 0;
			resetBones();
			return this;
		}

		/// <summary>
		/// Set the animation to be played
		/// </summary>
		/// <param name="nameInsideModel">Name of the animation as written inside Autodesk Maya</param>
		public DorrarenAnimationPlayer setAnimation(string nameInsideModel)
		{
			return setAnimation(model.getAnimationByName(nameInsideModel));
		}

		/// <summary>
		/// Set the index of the animation to be played (will vary depending on the cpp side of the format exporter)
		/// </summary>
		public DorrarenAnimationPlayer setAnimation(int index)
		{
			return setAnimation(model.getAnimationByIndex(index));
		}

		/// <summary>
		/// Copy the current animation and time to another part of the model
		/// </summary>
		/// <param name="other">The original animation player</param>
		public DorrarenAnimationPlayer copyParametersFrom(DorrarenAnimationPlayer other)
		{
			// Forces the bones to be recalculated on the next render even if the time happens to
			// match.
			copiedParameters = true;
			setAnimation(other.getCurrentAnimationID());
			setTime(other.getTime());
			return this;
		}

		/// <summary>
		/// If set to true, looping will start as soon as the animation ends
		/// </summary>
		/// <param name="_loop">Loop state</param>
		public DorrarenAnimationPlayer setLoop(bool _loop)
		{
			loopAnimation = _loop;
			return this;
		}

		public string getCurrentAnimationName()
		{
			if (anim == null) { return ""; }

			return anim.name;
		}

		public int getCurrentAnimationID()
		{
			if (this.anim == null) { return -1; }

			return anim.animID;
		}

		/// <summary>
		/// Returns true if the time has reached the end of the animation
		/// </summary>
		public bool endedAnimation()
		{
			if (loopAnimation) { return false; }
			if (currentTime >= anim.endTime) { return true; }
			return false;
		}

		/// <summary>
		/// Returns the current animation time
		/// </summary>
		public float getTime()
		{
			return currentTime;
		}

		/// <summary>
		/// Sets the animation time
		/// </summary>
		public void setTime(float time)
		{
			currentTime = time;
		}

		/// <summary>
		/// Sets the animation time to the end of the current animation
		/// </summary>
		public void setTimeToAnimationEnd()
		{
			if (anim != null)
				currentTime = anim.endTime;
		}

		private void resetBones()
		{
			DorrarenNode[] nl = model.getNodeList();
			for (int i = 0; i < boneStatus.Length; ++i)
			{
				boneStatus[i].currentKeyframe = 0;
				// The channel index matches the node index, as set up by createFromKMLTree.
				DorrarenAnimationChannel channel = anim.channelList[i];

				boneStatus[i].reset(channel, nl[i]);
			}
		}

		private void recalculateBones()
		{
			for (int i = 0; i < boneStatus.Length; ++i)
			{
				boneStatus[i].setTime(currentTime);
			}

			// The time is cached so that render can skip recalculation when it has not changed.
			currentCalculatedBoneTime = currentTime;
		}

		/// <summary>
		/// Updates the animation time
		/// </summary>
		/// <param name="secondsThisFrame">The seconds passed since last call</param>
		public void update(float secondsThisFrame)
		{
			previousTime = currentTime;
			currentTime += secondsThisFrame * anim.defaultSpeed;

			// When looping, one period is subtracted, which keeps any overshoot; a non-looping
			// animation clamps at the end.
			if (currentTime >= anim.endTime)
			{
				if (loopAnimation)
				{
					currentTime -= anim.endTime - anim.startTime;
					++numLoops;
				}
				else
				{
					currentTime = anim.endTime;
				}
			}
		}

		private void computeWorldTransformsWithCurrentBones()
		{
			int i, count;
			DorrarenNode[] nl = model.getNodeList();

			for(count = nl.Count(), i = 0; i < count; ++i)
			{
				DorrarenNode currNode = nl[i];

				// A parent must come before its child in the node list, because the parent's world
				// transform has to be computed first.
				if (currNode.parent == null)
				{
					boneStatus[i].getTransform(out worldTransforms[i]);
				}
				else
				{
					int pid = currNode.parent.ID;
					boneStatus[i].getTransform(out worldTransforms[i]);
					// XNA uses row vectors, so local times parent gives the world transform.
					worldTransforms[i] = worldTransforms[i] * worldTransforms[pid];
				}
			}
		}

		public void render(GraphicsDevice gd, Matrix projection, Matrix view, Matrix world, DorrarenModel.ShaderSetupCallback shaderSetupCallback = null)
		{
			this.render(gd, ref projection, ref view, world, shaderSetupCallback);
		}

		/// <summary>
		/// Renders the current animation state to the screen (not transparent or depth sorted)
		/// </summary>
		/// <param name="gd">GraphicsDevice to which render</param>
		/// <param name="projection">The projection matrix</param>
		/// <param name="view">The view matrix</param>
		/// <param name="world">The world matrix</param>
		/// <param name="shaderSetupCallback">User defined shader setup function</param>
		public void render(GraphicsDevice gd, ref Matrix projection, ref Matrix view, Matrix world,
			DorrarenModel.ShaderSetupCallback shaderSetupCallback = null)
		{
			// To improve performance, bones are only recalculated when the time changed
			if (currentCalculatedBoneTime != currentTime || copiedParameters)
			{
				// Bone poses are recomputed only when the time changes, but world transforms are
				// always rebuilt.
				recalculateBones();
			}
			copiedParameters = false;
			computeWorldTransformsWithCurrentBones();
			model.renderWithWorldTransforms(gd, worldTransforms, ref projection, ref view, ref world, shaderSetupCallback);
		}
	}
}
