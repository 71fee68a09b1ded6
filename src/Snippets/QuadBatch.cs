/*
 * Batches textured quads into triangle lists and draws them through an effect, in three variants:
 * colored vertices with BasicEffect, colored vertices with AlphaTestEffect, and lit vertices with
 * normals. Callers pass each quad as four corner vertices, and addVertex expands them in place to
 * six. When the array fills, it flushes automatically. Call begin first: it sets the matrices, the
 * device and resets the counter. Then add vertices, and call end to draw whatever is left. An
 * optional sampler state replaces slot 0 only while a flush draws.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets
{
	public class QuadBatch
	{
	/// <summary>
	/// Always quadsPerBatch * 6, so the array holds a whole number of six-slot quads.
	/// </summary>
	private int bufferSize;
	private VertexPositionColorTexture[] vertex;
	/// <summary>
	/// Next free slot in vertex; also the number of vertices a flush will draw.
	/// </summary>
	private int currentVertex;
	private GraphicsDevice device;
	private BasicEffect effect;
	private SamplerState samplerState;
	
	public QuadBatch(GraphicsDevice gd, BasicEffect be, int quadsPerBatch, SamplerState _samplerState = null)
	{
		bufferSize = quadsPerBatch * 6;
		effect = be;
		device = gd;
		vertex = new VertexPositionColorTexture[bufferSize];
		currentVertex = 0;
		samplerState = _samplerState;
	}
	
	public void setTexture(Texture2D texture)
	{
		effect.Texture = texture;
	}
	
	/// <summary>
	/// Corners go into slots 0..3 of the current six-slot group. After the fourth corner, slot 4
	/// copies corner 0 and slot 5 copies corner 2, giving triangles (0,1,2) and (3,0,2). For
	/// example, corners A,B,C,D become A,B,C,D,A,C. Both extra slots always fit, because the group
	/// is six wide.
	/// </summary>
	public void addVertex(Vector3 pos, Vector2 texCoord, Color color)
	{
		vertex[currentVertex].Color = color;
		vertex[currentVertex].Position = pos;
		vertex[currentVertex].TextureCoordinate = texCoord;
		++currentVertex;
		if (currentVertex % 6 == 4)
		{
			vertex[currentVertex] = vertex[currentVertex-4];
			vertex[currentVertex+1] = vertex[currentVertex-4+2];
			currentVertex += 2;
		}	
		// The array is full after a whole quad, so it is drawn and the counter returns to 0 before
		// the next corner is written.
		if (currentVertex >= bufferSize)
			flush(device);	
	}
	
	public void begin(GraphicsDevice gd, ref Matrix projection, ref Matrix view, ref Matrix world)
	{
		effect.View = view;
		effect.Projection = projection;
		effect.World = world;
		device = gd;
		currentVertex = 0;
	}
	
	public void begin(GraphicsDevice gd, ref Matrix projection, ref Matrix view, Matrix world)
	{
		begin (gd, ref projection, ref view, ref world);
	}
	
	public void begin(GraphicsDevice gd, ref Matrix projection, ref Matrix view)
	{
		effect.View = view;
		effect.Projection = projection;
		effect.World = Matrix.Identity;
		device = gd;
		currentVertex = 0;
	}

	/// <summary>
	/// A call with nothing queued returns before any device state changes. Otherwise, each effect
	/// pass draws currentVertex/3 triangles from the start of the array. Sampler slot 0 is put back
	/// only if a replacement was set.
	/// </summary>
	private void flush(GraphicsDevice gd)
	{
		if (currentVertex == 0)
			return;
		SamplerState originalSamplerState = null;
		if (samplerState != null)
		{
			originalSamplerState = gd.SamplerStates[0];
			gd.SamplerStates[0] = samplerState;
		}
		
		for (int i = 0; i < effect.CurrentTechnique.Passes.Count; i++)
		{
			EffectPass pass = effect.CurrentTechnique.Passes[i];
			pass.Apply();
			gd.DrawUserPrimitives(PrimitiveType.TriangleList, vertex, 0, currentVertex / 3);
		}
		currentVertex = 0;
		if (originalSamplerState != null)
			gd.SamplerStates[0] = originalSamplerState;
	}
	
	public void end()
	{
		flush(device);
	}
	}//class QuadBatch
	
	/// <summary>
	/// Same batching as QuadBatch, but it uses an AlphaTestEffect, lets the sampler state be
	/// changed after construction, and keeps its own record of the texture.
	/// </summary>
	public class QuadBatchAlpha
	{
	private int bufferSize;
	private VertexPositionColorTexture[] vertex;
	private int currentVertex;
	private GraphicsDevice device;
	private AlphaTestEffect effect;
	/// <summary>
	/// Taken from the effect at construction and updated only by setTexture, so getTexture reflects
	/// those two sources.
	/// </summary>
	private Texture2D cachedEffectTexture;
	private SamplerState samplerState;
	
	public QuadBatchAlpha(GraphicsDevice gd, AlphaTestEffect be, int quadsPerBatch, SamplerState _samplerState = null)
	{
		bufferSize = quadsPerBatch * 6;
		effect = be;
		cachedEffectTexture = effect.Texture;
		device = gd;
		vertex = new VertexPositionColorTexture[bufferSize];
		currentVertex = 0;
		samplerState = _samplerState;
	}
	
	public void setSamplerState(SamplerState ss)
	{
		samplerState = ss;
	}
	
	public void setTexture(Texture2D texture)
	{
		effect.Texture = texture;
		cachedEffectTexture = texture;
	}
	
	public Texture2D getTexture()
	{
		return cachedEffectTexture;
	}
	
	public void addVertex(Vector3 pos, Vector2 texCoord, Color color)
	{
		vertex[currentVertex].Color = color;
		vertex[currentVertex].Position = pos;
		vertex[currentVertex].TextureCoordinate = texCoord;
		++currentVertex;
		if (currentVertex % 6 == 4)
		{
			vertex[currentVertex] = vertex[currentVertex-4];
			vertex[currentVertex+1] = vertex[currentVertex-4+2];
			currentVertex += 2;
		}	
		if (currentVertex >= bufferSize)
			flush(device);	
	}
	
	public void begin(GraphicsDevice gd, ref Matrix projection, ref Matrix view, Matrix world)
	{
		effect.View = view;
		effect.Projection = projection;
		effect.World = world;
		device = gd;
		currentVertex = 0;
	}
	
	private void flush(GraphicsDevice gd)
	{
		if (currentVertex == 0)
			return;
		SamplerState originalSamplerState = null;
		if (samplerState != null)
		{
			originalSamplerState = gd.SamplerStates[0];
			gd.SamplerStates[0] = samplerState;
		}
		for (int i = 0; i < effect.CurrentTechnique.Passes.Count; i++)
		{
			EffectPass pass = effect.CurrentTechnique.Passes[i];
			pass.Apply();
			gd.DrawUserPrimitives(PrimitiveType.TriangleList, vertex, 0, currentVertex / 3);
		}
		currentVertex = 0;
		
		if (originalSamplerState != null)
			gd.SamplerStates[0] = originalSamplerState;		
	}
	
	/// <summary>
	/// Takes the device explicitly instead of using the one stored by begin.
	/// </summary>
	public void end(GraphicsDevice gd)
	{
		flush(gd);
	}
	
	}//class QuadBatchAlpha
	
	/// <summary>
	/// Variant with per-vertex normals instead of colors. It can compute flat normals from the
	/// quad's positions, and it can copy the queued vertices into a VertexBuffer instead of drawing
	/// them.
	/// </summary>
	public class QuadBatchNormal
	{
	private int bufferSize;
	VertexPositionNormalTexture[] vertex;
	private int currentVertex;
	private GraphicsDevice device;
	private BasicEffect effect;
	private SamplerState samplerState;
	
	/// <summary>
	/// No device is taken here; device stays unset until a begin overload runs, and the automatic
	/// flush in addVertex uses it.
	/// </summary>
	public QuadBatchNormal(BasicEffect be, int quadsPerBatch, SamplerState _samplerState = null)
	{
		bufferSize = quadsPerBatch * 6;
		effect = be;
		vertex = new VertexPositionNormalTexture[bufferSize];
		currentVertex = 0;
		samplerState = _samplerState;
	}
	
	public void setTexture(Texture2D texture)
	{
		effect.Texture = texture;
	}
	
	public void addVertex(Vector3 pos, Vector2 texCoord, Vector3 normal)
	{
		vertex[currentVertex].Normal = normal;
		vertex[currentVertex].Position = pos;
		vertex[currentVertex].TextureCoordinate = texCoord;
		++currentVertex;
		if (currentVertex % 6 == 4)
		{
			vertex[currentVertex] = vertex[currentVertex-4];
			vertex[currentVertex+1] = vertex[currentVertex-4+2];
			currentVertex += 2;
		}	
		if (currentVertex >= bufferSize)
			flush(device);	
	}
	
	/// <summary>
	/// Returns the normalized cross product of (v3 - v1) and (v2 - v1). Because the argument order
	/// sets the sign, the normal faces the side that this winding determines.
	/// </summary>
	private Vector3 calculateNormal(Vector3 v1, Vector3 v2, Vector3 v3)
	{
		v2 -= v1;
		v3 -= v1;
		Vector3 ret = Vector3.Cross(v3, v2);
		ret.Normalize();
		return ret;
	}
	
	/// <summary>
	/// Each of the six vertices gets the normal of its own triangle. The three corners are passed
	/// in rotated order, and rotation does not change the cross product's direction, so every
	/// vertex of a triangle gets the same flat normal.
	/// </summary>
	private void recalculateNormalsForQuad(int index)
	{
		vertex[index].Normal = calculateNormal(vertex[index].Position, vertex[index+1].Position, vertex[index+2].Position);
		vertex[index+1].Normal = calculateNormal(vertex[index+1].Position, vertex[index+2].Position, vertex[index].Position);
		vertex[index+2].Normal = calculateNormal(vertex[index+2].Position, vertex[index].Position, vertex[index+1].Position);
		vertex[index+3].Normal = calculateNormal(vertex[index+3].Position, vertex[index+4].Position, vertex[index+5].Position);
		vertex[index+4].Normal = calculateNormal(vertex[index+4].Position, vertex[index+5].Position, vertex[index+3].Position);
		vertex[index+5].Normal = calculateNormal(vertex[index+5].Position, vertex[index+3].Position, vertex[index+4].Position);			
	}
	
	public void addVertexAutocalculateNormal(Vector3 pos, Vector2 texCoord)
	{
		vertex[currentVertex].Position = pos;
		vertex[currentVertex].TextureCoordinate = texCoord;
		++currentVertex;
		if (currentVertex % 6 == 4)
		{
			vertex[currentVertex] = vertex[currentVertex-4];
			vertex[currentVertex+1] = vertex[currentVertex-4+2];
			currentVertex += 2;
			// The quad's six slots start six behind the counter, and they are complete only once
			// the two copied vertices are in place.
			recalculateNormalsForQuad(currentVertex - 6);
		}	
		if (currentVertex >= bufferSize)
			flush(device);	
	}
	
	public void begin(GraphicsDevice gd, ref Matrix projection, ref Matrix view, ref Matrix world)
	{
		effect.View = view;
		effect.Projection = projection;
		effect.World = world;
		device = gd;
		currentVertex = 0;
	}
	
	public void begin(GraphicsDevice gd, ref Matrix projection, ref Matrix view, Matrix world)
	{
		begin (gd, ref projection, ref view, ref world);
	}
	
	public void begin(GraphicsDevice gd, ref Matrix projection, ref Matrix view)
	{
		effect.View = view;
		effect.Projection = projection;
		effect.World = Matrix.Identity;
		device = gd;
		currentVertex = 0;
	}

	private void flush(GraphicsDevice gd)
	{
		if (currentVertex == 0)
			return;
		
		SamplerState originalSamplerState = null;
		if (samplerState != null)
		{
			originalSamplerState = gd.SamplerStates[0];
			gd.SamplerStates[0] = samplerState;
		}
		
		foreach(EffectPass pass in effect.CurrentTechnique.Passes)
		{
			pass.Apply();
			gd.DrawUserPrimitives(PrimitiveType.TriangleList, vertex, 0, currentVertex / 3);
		}
		currentVertex = 0;
		if (originalSamplerState != null)
			gd.SamplerStates[0] = originalSamplerState;
	}
	
	public void end()
	{
		flush(device);
	}
	
	/// <summary>
	/// Discards the queued vertices without drawing them.
	/// </summary>
	public void clear()
	{
		currentVertex = 0;
	}
	
	/// <summary>
	/// Copies only the used prefix of the array into a new buffer. For an empty batch it returns
	/// null with nVertexs 0. The counter is left unchanged, so the same vertices can still be drawn
	/// or cleared afterwards.
	/// </summary>
	public VertexBuffer getAsVertexBuffer(GraphicsDevice gd, BufferUsage bufferUsage, out int nVertexs)
	{
		nVertexs = 0;
		if (currentVertex == 0)
			return null;
		VertexBuffer res = new VertexBuffer(gd, typeof(VertexPositionNormalTexture), currentVertex, bufferUsage);
		
		VertexPositionNormalTexture[] arrayToCopy = new VertexPositionNormalTexture[currentVertex];
		
		Array.Copy( vertex, arrayToCopy, currentVertex );
		
		res.SetData(arrayToCopy);
		nVertexs = currentVertex;
		return res;
	}
	}//class QuadBatchNormal
	
}//namespace
