using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets
{
	/// <summary>
	/// One QuadBatchAlpha per texture, begun and ended together. Each batch gets its own copy of
	/// the effect, because a batch that fills up flushes at once with its own texture bound.
	/// </summary>
	public class MultiQuadBatchAlpha
	{
	private Dictionary<Texture2D, QuadBatchAlpha> batches;
	private GraphicsDevice device;
	private AlphaTestEffect effect;
	private int quadsPerBatch;
	
	public MultiQuadBatchAlpha(GraphicsDevice gd, AlphaTestEffect fx, int quadsPerBatch, int maxTextures)
	{
		device = gd;
		effect = fx;
		this.quadsPerBatch = quadsPerBatch;
		batches = new Dictionary<Texture2D, QuadBatchAlpha>(maxTextures);
	}
	
	public QuadBatchAlpha getBatch(Texture2D tex)
	{
		QuadBatchAlpha batch;
		if (!batches.TryGetValue(tex, out batch))
		{
			batch = new QuadBatchAlpha(device, (AlphaTestEffect)effect.Clone(), quadsPerBatch);
			batch.setTexture(tex);
			batches[tex] = batch;
		}
		return batch;
	}
	
	public void begin(GraphicsDevice gd, Matrix projection, Matrix view, Matrix world)
	{
		foreach (QuadBatchAlpha batch in batches.Values)
			batch.begin(gd, ref projection, ref view, world);
	}
	
	public void end(GraphicsDevice gd)
	{
		foreach (QuadBatchAlpha batch in batches.Values)
			batch.end(gd);
	}
	}
}
