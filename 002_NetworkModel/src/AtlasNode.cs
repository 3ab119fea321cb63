/*
 * Packs rectangles into a fixed area with a binary tree. Each leaf is a free or occupied region,
 * and an inner node has two children that split its own rectangle. Insert uses only the requested
 * size and returns the leaf whose Rect holds the placed position, or null when nothing fits.
 * Extend wraps an existing tree in a larger root so that placed leaves keep their positions.
 */
using System;
using UnityEngine;

public class AtlasNode
{
    private AtlasNode _child0;
    private AtlasNode _child1;
    private bool _locked;
    private Rect _rect;

    public AtlasNode(Rect rect)
    {
        this._rect = rect;
    }

    public Rect Rect
    {
        get { return this._rect; }
    }

    public AtlasNode Insert(Rect rect)
    {
        // An inner node tries its first child, then its second, so only leaves ever place a
        // rectangle.
        if (this._child0 != null && this._child1 != null)
        {
            var newNode = this._child0.Insert(rect);
            if (newNode != null)
            {
                return newNode;
            }
            return this._child1.Insert(rect);
        }
        if (this._locked)
        {
            return null;
        }
        if (this._rect.width < rect.width || this._rect.height < rect.height)
        {
            // insertion not possible; return indicating failure
            return null;
        }
        if (this._rect.width == rect.width && this._rect.height == rect.height)
        {
            // exact fit ; done.
            this._locked = true;
            return this;
        }

        // The split leaves the larger leftover as one piece. For example, a 128x128 leaf given
        // 20x30 has leftovers of 108 and 98, so it splits into a 20x128 column and a 108x128
        // remainder. The column then splits into 20x30, which is an exact fit, and 20x98.
        int diffWidth = (int)(this._rect.width - rect.width);
        int diffHeight = (int) (this._rect.height - rect.height);

        Rect section0, section1;
        if (diffWidth > diffHeight)
        {
            section0 = new Rect(this._rect.x, this._rect.y, rect.width, this._rect.height);
            section1 = new Rect(this._rect.x + rect.width, this._rect.y, this._rect.width - rect.width, this._rect.height);
        }
        else
        {
            section0 = new Rect(this._rect.x, this._rect.y, this._rect.width, rect.height);
            section1 = new Rect(this._rect.x, this._rect.y + rect.height, this._rect.width, this._rect.height - rect.height);
        }
        _child0 = new AtlasNode(section0);
        _child1 = new AtlasNode(section1);

        return _child0.Insert(rect);
    }

    public AtlasNode Extend(Rect rect)
    {
        if (rect.width < this._rect.width || rect.height < _rect.height)
        {   
            throw new ArgumentException("Extension rectangle can't be less than _rect");
        }

        var result = new AtlasNode(rect);
        if (_child0 != null || _child0 != null || _locked)
        {
            // Inserting the old size splits the new root. Its first child, which starts at the
            // origin, is then replaced by the old tree, so the old placements stay where they were
            // and the second child is new free space.
            result.Insert(this._rect);
            result._child0 = this;
        }

        return result;
    }
}
