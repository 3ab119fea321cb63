using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Orders textures by pixel area, largest first.
/// </summary>
public class TextureComparer : IComparer<Texture2D>
{
    #region Implementation of IComparer<in Texture2D>

    /// <summary>
    /// Compares two textures
    /// </summary>
    /// <param name="x">The first texture.</param>
    /// <param name="y">The second texture.</param>
    /// <returns>
    ///     Less than zero: x is less than y
    ///     Zero: x equals y
    ///     Greater than zero: x is greater than y.
    /// </returns>
    public int Compare(Texture2D x, Texture2D y)
    {
        // Negated area difference sorts descending; equal areas compare as zero, so their order
        // depends on the sort algorithm.
        return -((x.width * x.height) - (y.width * y.height));
    }

    #endregion Implementation of IComparer<in Texture2D>
}
