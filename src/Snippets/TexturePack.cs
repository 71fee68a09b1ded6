using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Snippets
{
	/// <summary>
	/// A texture atlas: the texture and the source rectangle of each sprite, read from a
	/// TexturePacker "Generic XML" list (&lt;sprite n="name.png" x y w h/&gt;).
	/// </summary>
	public class TexturePack
	{
	public Texture2D tex;
	private Dictionary<string, Rectangle> sprites = new Dictionary<string, Rectangle>();
	
	public TexturePack()
	{
	}
	
	public TexturePack(string xmlPath, string texAsset)
	{
		initialize(xmlPath, texAsset);
	}
	
	public void initialize(string xmlPath, string texAsset)
	{
		foreach (XElement s in XDocument.Load(FileIO.readContentFile(xmlPath)).Root.Elements("sprite"))
			sprites[(string)s.Attribute("n")] = new Rectangle((int)s.Attribute("x"), (int)s.Attribute("y"), (int)s.Attribute("w"), (int)s.Attribute("h"));
		tex = TordeNo.g.Content.Load<Texture2D>(texAsset);
	}
	
	/// <summary>
	/// Rectangle.Empty when the atlas has no sprite of that name.
	/// </summary>
	public Rectangle getSpriteRectangleByName(string name)
	{
		Rectangle r;
		sprites.TryGetValue(name, out r);
		return r;
	}
	}
}
