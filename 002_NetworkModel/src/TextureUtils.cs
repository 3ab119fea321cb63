/*
 * Packs textures into power-of-two atlases with a binary split-tree packer and returns normalized
 * rects for where each one landed. GenerateTextureAtlases spreads a list across as many atlases as
 * maxAtlasSize requires, while GenerateTextureAtlas forces everything into one cleared atlas and
 * throws if it cannot. Both guess a starting size from texture dimensions and summed pixel area,
 * call DoPack, and on AtlasPackingException grow the atlas with ExtendSize and retry up to twice.
 * Node.border_size is static, so each entry point sets it before packing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class TextureUtils
{
    public static List<Texture2D> GenerateTextureAtlases(List<Texture2D> textures, out List<AtlasInfo> atlasInfo, TextureFormat format, bool sortBySize, int maxAtlasSize = 2048)
    {
        // Multi-atlas packing leaves no gap between textures; this reset is needed because
        // GenerateTextureAtlas may have left a non-zero border.
        Node.border_size = 0;

        if (textures == null || textures.Count == 0)
        {
            atlasInfo = null;
            return null;
        }

        // Any texture larger than an atlas side aborts the whole call before anything is
        // allocated.
        textures.ForEach(t =>
        {
            if (t.width > maxAtlasSize || t.height > maxAtlasSize)
            {
                throw new AtlasSizeOverflowException(string.Format("Texture {0} has size more than maximum atlas size {3}, {1}x{2}", t.name, t.width, t.height, maxAtlasSize));
            }
        });

        List<Texture2D> atlases = new List<Texture2D>();
        // Entries are appended batch by batch in list order, so atlasInfo[i] describes textures[i]
        // after the optional sort.
        atlasInfo = new List<AtlasInfo>(textures.Count);
        List<Rect> rects = null;
        if (sortBySize)
        {
            textures.Sort(new TextureComparer());
        }

        int counter = textures.Count;
        int textureLeft = 0;
        int textureRight = 0;
        int atlasIndex = 0;

        while (textureLeft < counter)
        {
            int totalPixels = 0;

            int width = 4;
            int height = 4;

            // Sizing example: 100x100 then 60x30 grows both sides from 4 to 128, and the 11800
            // summed pixels fit in 16384, so the atlas is 128x128.
            for (int t = textureLeft; t < counter; ++t)
            {
                var tt = textures[t];
                totalPixels += tt.width * tt.height;

                while (tt.width > width)
                {
                    width <<= 1;
                }

                while (tt.height > height)
                {
                    height <<= 1;
                }

                while (totalPixels > width * height)
                {
                    // checkSize is false here, so overflow is handled by the clamp below instead
                    // of by an exception.
                    ExtendSize(ref width, ref height, maxAtlasSize, false);
                }

                // Once the width passes the limit, the batch ends before this texture, which goes
                // to the next atlas; textureRight stays at the last texture that fit.
                if (width > maxAtlasSize)
                {
                    width = maxAtlasSize;
                    break;
                }

                textureRight = t;
            }

            Texture2D atlas = new Texture2D(width, height, format, true);
            atlas.name = "atlas" + atlasIndex;

            try
            {
                rects = DoPack(atlas, textures, textureLeft, textureRight);
            }
            catch (AtlasPackingException ex)
            {
                // A failed pack grows the atlas once; if the width passes the limit, it is clamped
                // and the batch is cut to end just before the texture DoPack could not place.
                ExtendSize(ref width, ref height, maxAtlasSize, false);
                if (width > maxAtlasSize)
                {
                    width = maxAtlasSize;
                    textureRight = ex.Index - 1;
                }
                if (!atlas.Resize(width, height))
                {
                    throw new AtlasSizeOverflowException("Atlas resize failed.");
                }

                try
                {
                    rects = DoPack(atlas, textures, textureLeft, textureRight);
                }
                catch (AtlasPackingException e)
                {
                    ExtendSize(ref width, ref height, maxAtlasSize, false);
                    if (width > maxAtlasSize)
                    {
                        width = maxAtlasSize;
                        textureRight = e.Index - 1;
                    }
                    if (!atlas.Resize(width, height))
                    {
                        throw new AtlasSizeOverflowException("Atlas resize failed!");
                    }
                    // A third failure is not caught and propagates to the caller.
                    rects = DoPack(atlas, textures, textureLeft, textureRight);
                }
            }
            atlas.Apply();

            atlases.Add(atlas);
            ++atlasIndex;

            for (int r = 0; r < rects.Count; ++r)
            {
                AtlasInfo info = new AtlasInfo();
                // Pixel rects become 0..1 fractions of the atlas; for example, x=100 in a 128-wide
                // atlas becomes 0.78125.
                info.Rect = new Rect(rects[r].x / atlas.width, rects[r].y / atlas.height, rects[r].width / atlas.width, rects[r].height / atlas.height);
                info.AtlasIndex = atlases.Count - 1;
                atlasInfo.Add(info);
            }

            textureLeft = textureRight + 1;
            // Resetting textureRight means the next batch holds at least its first texture even if
            // the sizing loop breaks on it.
            textureRight = textureLeft;
        }

        return atlases;
    }

    /// <summary>
    /// Sorts the caller's list in place, so the returned rects follow the sorted order rather than
    /// the original one; null or empty input returns null with rects null.
    /// </summary>
    public static Texture2D GenerateTextureAtlas(List<Texture2D> textures, out List<Rect> rects, Color clearColor, TextureFormat format = TextureFormat.ARGB32, int maxAtlasSize = 2048, int border_size=0)
    {
        rects = null;
        Node.border_size = border_size;
        if (textures == null || textures.Count == 0)
        {
            return null;
        }

        Texture2D atlas = new Texture2D(1, 1, format, false);

        textures.Sort(new TextureComparer());

        int total = 0;
        int width = 4;
        int height = 4;

        foreach (var tt in textures)
        {
            total += tt.width * tt.height;

            while (tt.width > width)
            {
                width <<= 1;
            }

            while (tt.height > height)
            {
                height <<= 1;
            }
        }

        // Checked after the loop, so the message reports the power-of-two size reached, not the
        // offending texture.
        if (width > maxAtlasSize || height > maxAtlasSize)
        {
            throw new AtlasSizeOverflowException("Atlas size more than : " + maxAtlasSize + ", " + width + "x" + height);
        }

        while (total > width * height)
        {
            ExtendSize(ref width, ref height, maxAtlasSize);
        }

        Resize(width, height, atlas, clearColor, true);

        try
        {
            rects = DoPack(atlas, textures, 0, textures.Count - 1);
        }
        catch (AtlasPackingException)
        {
            ExtendSize(ref width, ref height, maxAtlasSize);

            Resize(width, height, atlas, clearColor, true);
            try
            {
                rects = DoPack(atlas, textures, 0, textures.Count - 1);
            }
            catch (AtlasPackingException)
            {
                ExtendSize(ref width, ref height, maxAtlasSize);

                Resize(width, height, atlas, clearColor, true);
                rects = DoPack(atlas, textures, 0, textures.Count - 1);
            }
        }
        atlas.Apply();

        for (int i = 0; i < rects.Count; i++)
        {
            // Normalized in place, so rects ends up in 0..1 atlas space rather than in pixels.
            rects[i] = new Rect(rects[i].x / atlas.width, rects[i].y / atlas.height, rects[i].width / atlas.width, rects[i].height / atlas.height);
        }

        return atlas;
}

	/// <summary>
	/// Doubles the smaller side, or the width on a tie: 128x128 becomes 256x128, then 256x256. Only
	/// the width is checked against the limit.
	/// </summary>
	private static void ExtendSize(ref int width, ref int height, int maxAtlasSize, bool checkSize = true) {
		if (width <= height) {
			width <<= 1;
		}else {
			height <<= 1;
		}

		if (checkSize && width > maxAtlasSize) {
			throw new AtlasSizeOverflowException("Atlas size more than : " + maxAtlasSize + ", " + width + "x" + height);
		}
	}

	private static void Resize(int width, int height, Texture2D atlas, Color background, bool clear = false) {
		if (!atlas.Resize(width, height)) {
			throw new AtlasSizeOverflowException("Atlas resizing failed");
		}

		if (clear) {
			// Every pixel is filled so that areas no texture covers show the background;
			// Apply(false) uploads without rebuilding mipmaps.
			Color32[] pixels = new Color32[width * height];
			for (int i = 0; i < width * height; i++) {
				pixels[i] = background;
			}
			atlas.SetPixels32(pixels);
			atlas.Apply(false);
		}
	}

	/// <summary>
	/// Builds a fresh tree covering the whole atlas on each call, so a retry after resizing repacks
	/// every texture from scratch. Rects come back in start..end order, and AtlasPackingException
	/// carries the index of the first texture that found no space, which callers use to shorten the
	/// batch.
	/// </summary>
	private static List<Rect> DoPack(Texture2D atlas, List<Texture2D> textures, int start, int end) {
		if (start > end) {
			throw new Exception("start > end");
		}

	    var rects = new List<Rect>(textures.Count);

		var root = new Node(new Rect(0, 0, atlas.width, atlas.height));

		for (int i = start; i < end + 1; i++) {
			var node = root.Insert(textures[i]);
			if (node != null) {
				atlas.SetPixels((int) node.Rect.x, (int) node.Rect.y, (int) node.Rect.width, (int) node.Rect.height, textures [i].GetPixels());
				rects.Add(node.Rect);
			}else {
				throw new AtlasPackingException("Atlas packing failed!", i);
			}
		}

		return rects;
	}
}

/// <summary>
/// Node of a binary space-partition tree: a leaf is free, holds a texture or is locked, and an
/// inner node owns exactly two children that split its rect.
/// </summary>
public class Node
{
    private Node[] _childs;
    private Texture2D _texture;
    private bool _locked;
    private Rect _rect;
    /// <summary>
    /// Gap that Insert leaves between the two children of each split; Lock ignores it.
    /// </summary>
    public static int border_size = 0;

    public Node() { }
    public Node(Rect rect)
    {
        _rect = rect;
    }

    public Rect Rect { get { return _rect; } }

    /// <summary>
    /// Inner nodes try child 0, then child 1. A free leaf that fits but not exactly is split along
    /// the axis with more spare room, with child 0 exactly the texture's extent on that axis, so
    /// recursing into it ends in an exact fit after at most one more split. Example: a 128x128 leaf
    /// and a 100x60 texture give dw=28 and dh=68, so child 0 is 128x60; then dw=28 and dh=0 split
    /// that into a 100x60 exact fit.
    /// </summary>
    public Node Insert(Texture2D texture)
    {
        if (_childs != null)
        {
            var result = _childs[0].Insert(texture);

            if (result != null)
            {
                return result;
            }
            else
            {
                return _childs[1].Insert(texture);
            }
        }
        else
        {
            if (_texture != null || _locked)
            {
                return null;
            }

            if (_rect.width < texture.width || _rect.height < texture.height)
            {
                return null;
            }

            if (_rect.width == texture.width && _rect.height == texture.height)
            {
                _texture = texture;
                return this;
            }

            _childs = new Node[2];
            _childs[0] = new Node();
            _childs[1] = new Node();

            int dw = (int)_rect.width - texture.width;
            int dh = (int)_rect.height - texture.height;

            if (dw > dh)
            {
                _childs[0]._rect = new Rect(_rect.x, _rect.y, texture.width, _rect.height);
                _childs[1]._rect = new Rect(_rect.x + texture.width + Node.border_size, _rect.y, _rect.width - (texture.width + Node.border_size), _rect.height);
            }
            else
            {
                _childs[0]._rect = new Rect(_rect.x, _rect.y, _rect.width, texture.height);
                _childs[1]._rect = new Rect(_rect.x, _rect.y + texture.height + Node.border_size, _rect.width, _rect.height - (texture.height + Node.border_size));
            }

            return _childs[0].Insert(texture);
        }
    }

    /// <summary>
    /// Reserves a free area with the same split rules as Insert but without a border. Only
    /// lockRect's width and height are used, so the area lands wherever the first fit is found, not
    /// at lockRect's position.
    /// </summary>
    public bool Lock(Rect lockRect)
    {
        if (_childs != null)
        {
            if (_childs[0].Lock(lockRect))
            {
                return true;
            }
            else
            {
                return _childs[1].Lock(lockRect);
            }
        }
        else
        {
            if (_texture != null || _locked)
            {
                return false;
            }

            if (_rect.width < lockRect.width || _rect.height < lockRect.height)
            {
                return false;
            }

            if (_rect.width == lockRect.width && _rect.height == lockRect.height)
            {
                _locked = true;
                return true;
            }

            _childs = new Node[2];
            _childs[0] = new Node();
            _childs[1] = new Node();

            int dw = (int)_rect.width - (int)lockRect.width;
            int dh = (int)_rect.height - (int)lockRect.height;

            if (dw > dh)
            {
                _childs[0]._rect = new Rect(_rect.x, _rect.y, lockRect.width, _rect.height);
                _childs[1]._rect = new Rect(_rect.x + lockRect.width, _rect.y, _rect.width - lockRect.width, _rect.height);
            }
            else
            {
                _childs[0]._rect = new Rect(_rect.x, _rect.y, _rect.width, lockRect.height);
                _childs[1]._rect = new Rect(_rect.x, _rect.y + lockRect.height, _rect.width, _rect.height - lockRect.height);
            }

            return _childs[0].Lock(lockRect);
        }
    }

    public override string ToString()
    {
        return "NODE : " + _texture.name + " " + _rect.ToString();
    }
}
