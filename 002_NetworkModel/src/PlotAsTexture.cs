/*
 * Scrolling plot drawn into a texture one two-pixel column per frame. Add marks points in the
 * pending column, and nextFrame writes that column, clears the marks and advances the write
 * position, which wraps around.
 */
using UnityEngine;

public struct PlotAsTexture {

    int 	pixelsToClear;
    int[] 	framePixels;
    public int w;
    public int h;
    Color[] column;
    Color clear;
    public Texture2D graphic;
    public int frame;
    public int offset;
    public int height;

    public PlotAsTexture(int _w, int _h, int subPlots, int maxPixelsPerFrame) {
        this.w = _w;
        this.h = _h;
        graphic = new Texture2D(w, h);
        offset = (int)(h / subPlots);
        height = (int)(offset / 2);
        frame = 0;
        clear = new Color(1f,1f,1f,0.5f);
        // Pairs are interleaved: even indices hold the plot column, and odd ones a solid green
        // line beside it.
        column = new Color[h * 2];
        int n;
        Color plotColor = new Color (0f,1f,0f,1f);
        for (n=0;n<h;n++) {
            column[n*2] = clear;
            column[n*2+1] = plotColor;
        }
        // At most maxPixelsPerFrame points may be added between nextFrame calls.
        framePixels = new int[maxPixelsPerFrame];
        pixelsToClear = 0;
    }

    public void Add (int y, Color p) {
        y = Mathf.Clamp(y, 0, h-1) * 2;
        this.column[y] = p;
        framePixels[pixelsToClear++] = y;
    }

    public void nextFrame () {
        graphic.SetPixels(this.frame, 0, 2, h, column);
        while (pixelsToClear>0)
            column[framePixels[--pixelsToClear]] = clear;

        // Wrapping at w-1 keeps the two-pixel write inside the texture; with w=100, frame runs
        // from 0 to 98.
        frame = (frame + 1) % (this.w-1);
    }
}
