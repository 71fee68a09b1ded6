/*
 * Defines two packed vertex layouts: one with position, normal, texture coordinate and color, and
 * one for skinning with four bone indices and four blend weights. Each struct builds its static
 * VertexDeclaration once, in its static constructor. The element offsets there match the field
 * order under one-byte packing. The declaration is exposed through IVertexType so the graphics API
 * can read vertex buffers built from these structs.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Sequential layout with one-byte packing keeps the fields at the byte offsets declared in the
    /// static constructor (0, 12, 24 and 32), giving a 36-byte vertex.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VertexPositionNormalTextureColor
        : IVertexType
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TextureCoordinate;
        public Color Color;

        public static readonly VertexDeclaration VertexDeclaration;

        VertexDeclaration IVertexType.VertexDeclaration
        {
            get
            {
                return VertexDeclaration;
            }
        }

        public VertexPositionNormalTextureColor(Vector3 position, Vector3 normal, Vector2 textureCoordinate, Color color)
        {
            this.Position = position;
            this.Normal = normal;
            this.TextureCoordinate = textureCoordinate;
            this.Color = color;
        }

        public override int GetHashCode()
        {
            return 0;
        }

        public override string ToString()
        {
            return string.Format("{{Position:{0} Normal:{1} TextureCoordinate:{2} Color:{3}}}", new object[] { this.Position, this.Normal, this.TextureCoordinate, this.Color });
        }

        public static bool operator ==(VertexPositionNormalTextureColor left, VertexPositionNormalTextureColor right)
        {
            // Compares all four fields component by component, with no tolerance on the float
            // vectors.
            return left.Position == right.Position && left.Normal == right.Normal && left.TextureCoordinate == right.TextureCoordinate && left.Color == right.Color;
        }

        public static bool operator !=(VertexPositionNormalTextureColor left, VertexPositionNormalTextureColor right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Any object whose runtime type differs is rejected here, so the cast below cannot
            // fail.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this == (VertexPositionNormalTextureColor)obj;
        }

        static VertexPositionNormalTextureColor()
        {

            // Offsets follow the field sizes: Position takes 12 bytes at 0, Normal 12 at 12,
            // TextureCoordinate 8 at 24 and Color 4 at 32. Changing a field's type or order means
            // updating these offsets.
            VertexElement[] VertexElements = new VertexElement[]
			{
                new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
				new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
                new VertexElement(32, VertexElementFormat.Color, VertexElementUsage.Color, 0),
			};

            VertexDeclaration vd = new VertexDeclaration(VertexElements);
            VertexPositionNormalTextureColor.VertexDeclaration = vd;
        }
    }
}

namespace Snippets
{
    /// <summary>
    /// Uses the same packing as above: the four bone index bytes sit together at 32 and the four
    /// weight floats at 36, so each vertex is 52 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VertexPositionNormalTextureSkin
        : IVertexType
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TextureCoordinate;
        public byte boneIndex0;
        public byte boneIndex1;
        public byte boneIndex2;
        public byte boneIndex3;
        public float weight0;
        public float weight1;
        public float weight2;
        public float weight3;

        public static readonly VertexDeclaration VertexDeclaration;

        VertexDeclaration IVertexType.VertexDeclaration
        {
            get { return VertexDeclaration; }
        }

        /// <summary>
        /// Both arrays must hold at least four entries; only the first four of each are read, and a
        /// shorter array throws IndexOutOfRangeException.
        /// </summary>
        public VertexPositionNormalTextureSkin(Vector3 position, Vector3 normal, Vector2 textureCoordinate, byte[] skinIndices, float[] skinWeight)
        {
            this.Position = position;
            this.Normal = normal;
            this.TextureCoordinate = textureCoordinate;
            this.boneIndex0 = skinIndices[0];
            this.boneIndex1 = skinIndices[1];
            this.boneIndex2 = skinIndices[2];
            this.boneIndex3 = skinIndices[3];
            this.weight0 = skinWeight[0];
            this.weight1 = skinWeight[1];
            this.weight2 = skinWeight[2];
            this.weight3 = skinWeight[3];
        }

        public override string ToString()
        {
		    return "nope";
        }

        static VertexPositionNormalTextureSkin()
        {

            // The four adjacent bone bytes are read as one Byte4 element and the four consecutive
            // weight floats as one Vector4, which relies on those fields being declared side by
            // side and packed.
            VertexElement[] VertexElements = new VertexElement[]
			{
                new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
				new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
                new VertexElement(32, VertexElementFormat.Byte4, VertexElementUsage.BlendIndices, 0),
                new VertexElement(36, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 0)
			};
            // If building the declaration throws, the exception is caught and a debugger break is
            // requested, and the static field is left unassigned.
            try
            {
                VertexDeclaration = new VertexDeclaration(VertexElements);
            }
            catch (Exception e)
            {
				cpp.unused(e);
                Debugger.Break();

            }


        }
    }
}
