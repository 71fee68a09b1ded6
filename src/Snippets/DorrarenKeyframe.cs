using System;
using Microsoft.Xna.Framework;

namespace Snippets
{
	[System.Diagnostics.DebuggerDisplay("t{time} T{translation} R{rotation} S{scale}")]
	public class DorrarenKeyframe
	{
		/// <summary>
		/// Seconds passed since the start of the animation
		/// </summary>
		public float time;
		public Vector3 scale;
		public Quaternion rotation;
		public Vector3 translation;

		public Matrix getTransform()
		{
			// The order is scale, then rotation, then translation, as XNA row-vector matrices
			// require.
			return Matrix.CreateScale(scale) * Matrix.CreateFromQuaternion(rotation) * Matrix.CreateTranslation(translation);
		}

		/// <summary>
		/// Cast as string for debugging purposes
		/// </summary>
		public override string ToString()
		{
			return string.Format("T{0} R{1} S{2}", translation, rotation, scale);
		}

		/// <summary>
		/// The inverse bind pose is stored as S-R-T data
		/// </summary>
		public static DorrarenKeyframe fromSRTArray(byte[] data)
		{
			// Exactly 10 floats are expected (scale XYZ, rotation XYZW, translation XYZ) with no
			// time value; any other length returns null.
			if (data.Length != 4 * 10)
			{
				return null;
			}

			float[] fdata = new float[data.Length / 4];
			Buffer.BlockCopy(data, 0, fdata, 0, data.Length);

			DorrarenKeyframe kf = new DorrarenKeyframe();
			kf.scale.X = fdata[0];
			kf.scale.Y = fdata[1];
			kf.scale.Z = fdata[2];
			kf.rotation.X = fdata[3];
			kf.rotation.Y = fdata[4];
			kf.rotation.Z = fdata[5];
			kf.rotation.W = fdata[6];
			kf.translation.X = fdata[7];
			kf.translation.Y = fdata[8];
			kf.translation.Z = fdata[9];
			return kf;
		}
	}
}
