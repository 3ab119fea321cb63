using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using dependency;
using UnityEngine;
using Xunit;

// The game's technical library (section K) and the sample effects pack (section L) run through their own code.
public class LibraryTests
{
    static void Near(Vector3 expected, Vector3 actual, float tolerance)
    {
        Assert.True((expected - actual).magnitude <= tolerance, "expected " + expected + " got " + actual);
    }

    static void Near(Vector2 expected, Vector2 actual, float tolerance)
    {
        Assert.True((expected - actual).magnitude <= tolerance, "expected " + expected + " got " + actual);
    }

    static Texture2D Solid(string name, int width, int height, Color color)
    {
        var t = new Texture2D(width, height) { name = name };
        t.SetPixels(Enumerable.Repeat(color, width * height).ToArray());
        return t;
    }

    // Job 68: a mesh packed by the codecs (64-bit positions in the patched bounds, 12-bit normal angles, 16-bit uvs,
    // RGB565 colours with per-vertex alpha, 8-bit indices in two submeshes) comes back from CompactMesh.Decompress on
    // the object's MeshFilter; the rebuilt mesh goes with the component.
    [Fact]
    public void CompactMeshRebuildsTheEncodedMesh()
    {
        PlayerLoop.Reset();
        var source = new Mesh();
        source.vertices = new[] { new Vector3(-1.5f, 0.25f, 2.2f), new Vector3(1f, -0.75f, 0f), new Vector3(0.5f, 1.9f, -1.2f), new Vector3(2.1f, 0f, 0.6f) };
        source.normals = new[] { new Vector3(0, 1, 0), new Vector3(1, 0, 0), new Vector3(0.6f, 0, -0.8f), new Vector3(-0.48f, 0.6f, 0.64f) };
        source.uv = new[] { new Vector2(0.1f, 0.9f), new Vector2(1.5f, 0.2f), new Vector2(0.5f, -0.3f), new Vector2(0, 0) };
        source.uv2 = new[] { new Vector2(0.25f, 0.75f), new Vector2(0.5f, 0.5f), new Vector2(0.125f, 1f), new Vector2(1, 0) };
        var colors = new[] { new Color32(255, 0, 0, 255), new Color32(0, 255, 0, 128), new Color32(10, 100, 200, 0), new Color32(255, 255, 255, 7) };
        source.colors32 = colors;
        source.subMeshCount = 2;
        source.SetTriangles(new[] { 0, 1, 2 }, 0);
        source.SetTriangles(new[] { 0, 2, 3 }, 1);
        var bounds = PositionCodec.ComputeBoundingVolume(source);
        Assert.Equal(new Vector3(-2, -1, -2), bounds.min);               // floored, power-of-two spans above the mesh
        Assert.Equal(new Vector3(6, 3, 6), bounds.max);

        var go = new GameObject("window");
        var filter = go.AddComponent<MeshFilter>();
        var compact = go.AddComponent<CompactMesh>();
        compact._bounds = bounds;
        compact.vertices = PositionCodec.Encode(source, bounds, PositionCodec.Format.Compressed_64bit);
        compact.normals = NormalsCodec.Encode(source);
        compact.uv0 = TexcoordCodec.Encode(source, 0);
        compact.uv1 = TexcoordCodec.Encode(source, 1);
        compact.colors = ColorsCodec.Encode(source);
        compact.indices = IndexCodec.Encode(source);
        Assert.Equal(1 + 4 * 8, compact.vertices.Length);
        Assert.Equal(4 * 3, compact.normals.Length);
        Assert.Equal(1 + 4 * 3, compact.colors.Length);                 // alpha differs: one byte per vertex

        compact.Decompress();

        var mesh = filter.sharedMesh;
        Assert.Equal(4, mesh.vertexCount);
        for (int i = 0; i < 4; i++)
        {
            Near(source.vertices[i], mesh.vertices[i], 2e-5f);
            Near(source.normals[i].normalized, mesh.normals[i], 3e-3f);
            Near(source.uv[i], mesh.uv[i], 2e-4f);
            Near(source.uv2[i], mesh.uv2[i], 2e-4f);
            Color32 c = mesh.colors32[i];
            Assert.InRange(Math.Abs(c.r - colors[i].r), 0, 4);
            Assert.InRange(Math.Abs(c.g - colors[i].g), 0, 2);
            Assert.InRange(Math.Abs(c.b - colors[i].b), 0, 4);
            Assert.Equal(colors[i].a, c.a);
        }
        Assert.Equal(2, mesh.subMeshCount);
        Assert.Equal(new[] { 0, 1, 2 }, mesh.GetTriangles(0));
        Assert.Equal(new[] { 0, 2, 3 }, mesh.GetTriangles(1));

        UnityEngine.Object.DestroyImmediate(compact);
        Assert.False(mesh);
    }

    // The codecs' other formats: raw and 48-bit positions, one shared alpha byte, 12-bit indices (two in three bytes,
    // an odd count padded) from 257 vertices up and 16-bit ones above 4096, and normals at the poles.
    [Fact]
    public void CodecsPickTheirFormatFromTheData()
    {
        PlayerLoop.Reset();
        var source = new Mesh();
        source.vertices = new[] { new Vector3(0.3f, 5.2f, -0.7f), new Vector3(4.9f, 0.1f, 0.2f) };
        source.normals = new[] { new Vector3(0, -1, 0), new Vector3(0, 2, 0) };
        source.colors32 = new[] { new Color32(0, 0, 0, 200), new Color32(255, 255, 255, 200) };
        var bounds = PositionCodec.ComputeBoundingVolume(source);

        var raw = PositionCodec.Encode(source, bounds, PositionCodec.Format.Uncompressed_96bit);
        var short48 = PositionCodec.Encode(source, bounds, PositionCodec.Format.Compressed_48bit);
        var colors = ColorsCodec.Encode(source);
        Assert.Equal(1 + 2 * 12, raw.Length);
        Assert.Equal(1 + 2 * 6, short48.Length);
        Assert.Equal(1 + 2 * 2 + 1, colors.Length);

        var mesh = new Mesh();
        PositionCodec.Decode(mesh, raw, bounds);
        Assert.Equal(source.vertices, mesh.vertices);
        PositionCodec.Decode(mesh, short48, bounds);
        for (int i = 0; i < 2; i++)
            Near(source.vertices[i], mesh.vertices[i], 8f / 65536);
        ColorsCodec.Decode(mesh, colors);
        Assert.Equal(new[] { new Color32(0, 0, 0, 200), new Color32(255, 255, 255, 200) }, mesh.colors32);
        NormalsCodec.Decode(mesh, NormalsCodec.Encode(source));
        Near(new Vector3(0, -1, 0), mesh.normals[0], 1e-5f);
        Near(new Vector3(0, 1, 0), mesh.normals[1], 1e-5f);

        foreach (var (vertexCount, triangle, size) in new[] { (300, new[] { 299, 5, 17 }, 3 + 4 + 6), (5000, new[] { 4999, 0, 4096 }, 3 + 4 + 6) })
        {
            var big = new Mesh();
            big.vertices = new Vector3[vertexCount];
            big.triangles = triangle;
            var packed = IndexCodec.Encode(big);
            Assert.Equal(size, packed.Length);
            var back = new Mesh();
            back.vertices = new Vector3[vertexCount];
            IndexCodec.Decode(back, packed);
            Assert.Equal(triangle, back.triangles);
        }
    }

    // Job 69: GetFontFilter shares one filter between labels with the same font settings and makes another for other
    // settings; a label moved to other settings leaves the old filter to its remaining label, and the last label's
    // release frees that filter (its material destroyed), so the same settings then get a new one.
    [Fact]
    public void FontFiltersAreSharedPerSettingsAndFreedWithTheirLastLabel()
    {
        PlayerLoop.Reset();
        var font = new Font { name = "Main" };
        font.material = new Material(Shader.Find("GUI/Text Shader")) { mainTexture = new Texture2D(256, 256) };
        var manager = FontFilterManager.Manager;
        UILabel a = new GameObject("a").AddComponent<UILabel>(), b = new GameObject("b").AddComponent<UILabel>();

        var outline = manager.GetFontFilter(a, font, FontStyle.Normal, 24, 0, 2, false, 1f, false, Vector2.zero);
        Assert.Same(outline, manager.GetFontFilter(b, font, FontStyle.Normal, 24, 0, 2, false, 1f, false, Vector2.zero));
        Assert.Same(font.material.mainTexture, outline.Material.mainTexture);
        Assert.Equal(2 + 2 + 1, outline.FilterParams.FilterRadius);     // outline + padding + downsample factor 1

        var blur = manager.GetFontFilter(b, font, FontStyle.Normal, 24, 4, 0, false, 1f, false, Vector2.zero);
        Assert.NotSame(outline, blur);
        Assert.Equal(2, blur.FilterParams.DownsampleFactor);
        var outlineMaterial = outline.Material;
        Assert.True(outlineMaterial);                                   // a still holds it

        manager.ReleaseFontFilter(a);
        Assert.False(outlineMaterial);
        var again = manager.GetFontFilter(a, font, FontStyle.Normal, 24, 0, 2, false, 1f, false, Vector2.zero);
        Assert.NotSame(outline, again);
        Assert.Same(blur, manager.GetFontFilter(b, font, FontStyle.Normal, 24, 4, 0, false, 1f, false, Vector2.zero));
    }

    // Job 69: UpdateAtlas places each new glyph of a string (its font box plus the filter radius on each side) in the
    // filter's atlas; the glyphs of a second string that no longer fit grow the atlas, and every glyph keeps its own
    // place inside it, its rect giving that place as fractions of the atlas. When other labels fill the font's texture
    // it is rebuilt without these glyphs, and a filter of other settings asking for them has them drawn again.
    [Fact]
    public void FontFilterAtlasPlacesEveryGlyphAndGrowsWhenFull()
    {
        PlayerLoop.Reset();
        var font = new Font { name = "Main" };
        font.material = new Material(Shader.Find("GUI/Text Shader")) { mainTexture = new Texture2D(256, 256) };
        var filter = FontFilterManager.Manager.GetFontFilter(new GameObject("a").AddComponent<UILabel>(), font,
            FontStyle.Normal, 24, 0, 2, false, 1f, false, Vector2.zero);

        filter.UpdateAtlas("Race");
        var atlas = filter.FontFilterAtlas.Atlas;
        Assert.Equal(128, atlas.width);
        Assert.Equal(128, atlas.height);
        filter.UpdateAtlas("Race 0123456789 GO");
        atlas = filter.FontFilterAtlas.Atlas;
        Assert.True(atlas.width * atlas.height > 128 * 128, atlas.width + "x" + atlas.height);

        var placed = new List<Rect>();
        foreach (var c in "Race0123456789GO")
        {
            var glyph = filter.FontFilterAtlas.GetGlyphData(c);
            Assert.Equal(new Vector2(12 + 10, 24 + 10), new Vector2(glyph.FilteredWidth, glyph.FilteredHeight));
            Rect r = glyph.Rect, node = glyph.AtlasNode.Rect;
            Near(new Vector2(node.x, node.y), new Vector2(r.x * atlas.width, r.y * atlas.height), 1e-3f);
            Near(new Vector2(node.width, node.height), new Vector2(r.width * atlas.width, r.height * atlas.height), 1e-3f);
            Assert.True(r.xMin >= 0 && r.yMin >= 0 && r.xMax <= 1 && r.yMax <= 1, c + " " + r);
            Assert.DoesNotContain(placed, p => p.xMin < node.xMax && node.xMin < p.xMax && p.yMin < node.yMax && node.yMin < p.yMax);
            placed.Add(node);
        }

        font.RequestCharactersInTexture(new string(Enumerable.Range(0x400, 200).Select(i => (char)i).ToArray()), 24, FontStyle.Normal);
        var blur = FontFilterManager.Manager.GetFontFilter(new GameObject("b").AddComponent<UILabel>(), font,
            FontStyle.Normal, 24, 4, 0, false, 1f, false, Vector2.zero);
        blur.UpdateAtlas("Race");
        Assert.Equal(12 + 2 * blur.FilterParams.FilterRadius, blur.FontFilterAtlas.GetGlyphData('R').FilteredWidth);
    }

    // Job 70: GenerateTextureAtlas sorts the textures largest first, grows a power-of-two atlas until their pixels
    // fit, copies each into its own rect (given as fractions, in the sorted order) and fills the rest with the clear
    // colour; a texture over the limit is refused.
    [Fact]
    public void TextureAtlasHoldsEveryTextureInItsRect()
    {
        PlayerLoop.Reset();
        var textures = new List<Texture2D>
        {
            Solid("small", 16, 16, Color.yellow), Solid("square", 32, 32, Color.green),
            Solid("big", 64, 64, Color.red), Solid("wide", 64, 32, Color.blue),
        };
        var clear = new Color(0, 0, 0, 0);

        var atlas = TextureUtils.GenerateTextureAtlas(textures, out List<Rect> rects, clear);

        Assert.Equal(new[] { "big", "wide", "square", "small" }, textures.Select(t => t.name));
        Assert.Equal(128, atlas.width);
        Assert.Equal(64, atlas.height);
        var pixels = atlas.GetPixels();
        var owner = new int[pixels.Length];
        for (int i = 0; i < textures.Count; i++)
        {
            var r = rects[i];
            int x0 = (int)(r.x * 128), y0 = (int)(r.y * 64), w = (int)(r.width * 128), h = (int)(r.height * 64);
            Assert.Equal(textures[i].width, w);
            Assert.Equal(textures[i].height, h);
            for (int y = y0; y < y0 + h; y++)
                for (int x = x0; x < x0 + w; x++)
                {
                    Assert.Equal(0, owner[y * 128 + x]);                  // rects don't overlap
                    owner[y * 128 + x] = i + 1;
                    Assert.Equal((Color32)textures[i].GetPixels()[0], (Color32)pixels[y * 128 + x]);
                }
        }
        for (int p = 0; p < pixels.Length; p++)
            if (owner[p] == 0)
                Assert.Equal((Color32)clear, (Color32)pixels[p]);

        textures.Add(Solid("huge", 4096, 16, Color.white));
        Assert.Throws<AtlasSizeOverflowException>(() => TextureUtils.GenerateTextureAtlas(textures, out rects, clear));
    }

    // GenerateTextureAtlases starts another atlas when the next texture would pass the size limit.
    [Fact]
    public void TextureAtlasesSplitAtTheSizeLimit()
    {
        PlayerLoop.Reset();
        var textures = new List<Texture2D> { Solid("a", 64, 64, Color.red), Solid("b", 32, 64, Color.green), Solid("c", 32, 64, Color.blue) };

        var atlases = TextureUtils.GenerateTextureAtlases(textures, out List<AtlasInfo> info, TextureFormat.RGBA32, false, 64);

        Assert.Equal(2, atlases.Count);
        Assert.Equal(new[] { 0, 1, 1 }, info.Select(i => i.AtlasIndex));
        Assert.Equal(new Rect(0, 0, 1, 1), info[0].Rect);
        Assert.Equal(0.5f, info[1].Rect.width);
        Assert.Equal((Color32)Color.red, (Color32)atlases[0].GetPixels()[64 * 64 - 1]);
        var second = atlases[1];
        Assert.Equal((Color32)Color.green, (Color32)second.GetPixels()[(int)(info[1].Rect.x * 64)]);
        Assert.Equal((Color32)Color.blue, (Color32)second.GetPixels()[63 * 64 + (int)(info[2].Rect.x * 64)]);
    }

    // Job 71, MaterialInstanceCreator: a car's mesh renderers get their own copies of their materials (one copy per
    // shared material, also among renderers), other renderers and the shared assets are left alone, a material setuper
    // is moved to its material's copy, and the copies go with the car.
    [Fact]
    public void CarGetsItsOwnMaterialCopies()
    {
        PlayerLoop.Reset();
        var paint = new Material(Shader.Find("Car/Paint")) { name = "paint", color = Color.red };
        var glass = new Material(Shader.Find("Car/Glass")) { name = "glass" };
        var prefab = PlayerLoop.CreatePrefab("car");
        prefab.AddComponent<MaterialInstanceCreator>();
        var body = PlayerLoop.CreatePrefab("body");
        body.transform.parent = prefab.transform;
        body.AddComponent<MeshRenderer>().sharedMaterials = new[] { paint, glass, null };
        body.AddComponent<MaterialSetuper>().SetTargetMaterial(paint);
        var door = PlayerLoop.CreatePrefab("door");
        door.transform.parent = prefab.transform;
        door.AddComponent<MeshRenderer>().sharedMaterial = paint;
        var smoke = PlayerLoop.CreatePrefab("smoke");
        smoke.transform.parent = prefab.transform;
        smoke.AddComponent<ParticleSystemRenderer>().sharedMaterial = paint;

        var car = UnityEngine.Object.Instantiate(prefab);

        var bodyMaterials = car.transform.Find("body").GetComponent<Renderer>().sharedMaterials;
        var doorPaint = car.transform.Find("door").GetComponent<Renderer>().sharedMaterial;
        Assert.NotSame(paint, bodyMaterials[0]);
        Assert.NotSame(glass, bodyMaterials[1]);
        Assert.Null(bodyMaterials[2]);
        Assert.Same(bodyMaterials[0], doorPaint);                       // one copy of the shared paint
        Assert.Equal(Color.red, doorPaint.color);
        Assert.Same(paint, car.transform.Find("smoke").GetComponent<Renderer>().sharedMaterial);
        Assert.Same(doorPaint, car.GetComponentInChildren<MaterialSetuper>().TargetMaterial);
        doorPaint.color = Color.blue;
        Assert.Equal(Color.red, paint.color);

        UnityEngine.Object.DestroyImmediate(car);
        Assert.False(doorPaint);
        Assert.False(bodyMaterials[1]);
        Assert.True(paint);
    }

    // Job 72, Xml2Table: a spreadsheet (Excel XML) with skipped rows and cells (1-based ss:Index) gives named tables
    // found by their corner cell; an unreadable number is logged and left at 0; float tables take exponents, and a
    // decimal point on a machine whose culture writes a decimal comma.
    [Fact]
    public void Xml2TableReadsNamedTablesFromASpreadsheet()
    {
        const string xml = @"<?xml version=""1.0""?>
<Workbook xmlns=""urn:schemas-microsoft-com:office:spreadsheet"" xmlns:ss=""urn:schemas-microsoft-com:office:spreadsheet"">
 <Worksheet ss:Name=""Cars""><Table>
  <Row ss:Index=""2""><Cell ss:Index=""2""><Data ss:Type=""String"">Prices</Data></Cell><Cell><Data>common</Data></Cell><Cell><Data>premium</Data></Cell></Row>
  <Row><Cell ss:Index=""2""><Data>car_a</Data></Cell><Cell><Data>1500</Data></Cell><Cell><Data>20</Data></Cell></Row>
  <Row><Cell ss:Index=""2""><Data>car_b</Data></Cell><Cell ss:Index=""4""><Data>35</Data></Cell></Row>
  <Row><Cell><Data>note</Data></Cell></Row>
  <Row><Cell><Data>Speed</Data></Cell><Cell><Data>top</Data></Cell></Row>
  <Row><Cell><Data>car_a</Data></Cell><Cell><Data>1.5e2</Data></Cell></Row>
  <Row><Cell><Data>car_b</Data></Cell><Cell><Data>2.5</Data></Cell></Row>
 </Table></Worksheet>
</Workbook>";
        var data = Xml2Table.LoadXmlFromString(xml);
        Assert.Empty(data.data[0]);
        Assert.Equal(new[] { "", "Prices", "common", "premium" }, data.data[1]);
        Assert.Equal(new[] { "", "car_b", "", "35" }, data.data[3]);

        var prices = Xml2Table.GetTable<int>(data, "Prices");
        Assert.Equal(new[] { "car_a", "car_b" }, prices.rowNames);
        Assert.Equal(new[] { "common", "premium" }, prices.columNames);
        Assert.Equal(1500, prices.GetValue("car_a", "common"));
        Assert.Equal(20, prices.GetValue("car_a", "premium"));
        Assert.Equal(0, prices.GetValue("car_b", "common"));
        Assert.Equal(35, prices.GetValue("car_b", "premium"));
        Assert.False(prices.HasRow("note"));
        Assert.Equal(150f, Xml2Table.GetTable<float>(data, "Speed").GetValue("car_a", "top"));
        var culture = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");   // writes 2,5
        try { Assert.Equal(2.5f, Xml2Table.GetTable<float>(data, "Speed").GetValue("car_b", "top")); }
        finally { Thread.CurrentThread.CurrentCulture = culture; }
        Assert.Equal("1500", Xml2Table.GetTable<string>(data, "Prices").GetValueStr("car_a", "common"));
    }

    // Job 72, ZipUtil: the zlib stream the cloud save uses comes back whole, at once and from the coroutine that
    // compresses on a worker thread.
    [Fact]
    public void ZipUtilRoundTripsAtOnceAndInTheBackground()
    {
        PlayerLoop.Reset();
        var bytes = new byte[5000];
        for (int i = 0; i < bytes.Length; i++)
            bytes[i] = (byte)(i % 7 == 0 ? i : 'a');

        var packed = ZipUtil.Zip(bytes);
        Assert.Equal(0x78, packed[0]);                                  // zlib header
        Assert.True(packed.Length < bytes.Length / 2);
        Assert.Equal(bytes, ZipUtil.UnZip(packed));

        byte[] async = null;
        var host = new GameObject("host").AddComponent<ZipHost>();
        host.StartCoroutine(ZipUtil.ZipAsync(bytes, r => async = r));
        Assert.True(PlayerLoop.RunUntil(() => { System.Threading.Thread.Sleep(1); return async != null; }, 10000));   // the worker thread's time
        Assert.Equal(bytes, ZipUtil.UnZip(async));
    }

    class ZipHost : MonoBehaviour { }

    // Job 72, GameAssetLoader: assets load by path and stay cached (a car the engine reads anew is not seen) until the
    // loader is destroyed; the next Instance is a new loader; race cars come from CarDragRace/.
    [Fact]
    public void GameAssetLoaderCachesUntilItIsDestroyed()
    {
        PlayerLoop.Reset();
        var loader = GameAssetLoader.Instance;
        var first = loader.LoadCar("street_sedan");
        Assert.Same(Resources.Load("CarDragRace/street_sedan"), first);

        UnityEngine.Object.DestroyImmediate(first, true);                // the engine reads the car anew from here on
        var second = Resources.Load("CarDragRace/street_sedan");
        Assert.NotSame(first, second);
        Assert.Same(first, GameAssetLoader.Instance.LoadCar("street_sedan"));

        UnityEngine.Object.DestroyImmediate(loader.gameObject);
        Assert.NotSame(loader, GameAssetLoader.Instance);
        Assert.Same(second, GameAssetLoader.Instance.LoadCar("street_sedan"));
    }

    // Job 72, Programator: Play runs the animation's timelines side by side (steps with a duration wait, others run at
    // once), leaves out elements above the layer mask, starts after a marker when given one, and calls back once the
    // last timeline ends.
    [Fact]
    public void ProgramatorPlaysTimelinesAndCallsBackAtTheEnd()
    {
        PlayerLoop.Reset();
        var animator = new GameObject("door").AddComponent<Animator>();
        var programator = new GameObject("program").AddComponent<Programator>();
        Programator.AnimElem Elem(Programator.AnimType type, string param, float duration = 0, Programator.Layer layer = Programator.Layer.All)
            => new Programator.AnimElem { type = type, animator = animator, paramName = param, duration = duration, layer = layer, ivalue = 3, bvalue = true };
        var open = new Programator.Animation { name = "open" };
        open.timeLines.Add(new Programator.TimeLine { timeline = { Elem(Programator.AnimType.SetBool, "lit"), Elem(Programator.AnimType.Delay, "", 0.5f), Elem(Programator.AnimType.SetInt, "stage") } });
        open.timeLines.Add(new Programator.TimeLine { timeline = { Elem(Programator.AnimType.SetBool, "deep", 0, Programator.Layer.Layer3), Elem(Programator.AnimType.Marker, "half"), Elem(Programator.AnimType.Off, "", 0.1f) } });
        programator.animations.Add(open);
        PlayerLoop.Step();

        int done = 0;
        programator.Play("open", (int)Programator.Layer.Layer2, "", () => done++);
        Assert.True(animator.GetBool("lit"));
        Assert.False(animator.GetBool("deep"));                         // Layer3 is above the mask
        Assert.False(animator.enabled);
        Assert.Equal(0, animator.GetInteger("stage"));
        Assert.Equal(0, done);
        PlayerLoop.RunFor(0.6f);
        Assert.Equal(3, animator.GetInteger("stage"));
        Assert.Equal(1, done);

        animator.enabled = true;
        animator.SetBool("lit", false);
        programator.Play("open", (int)Programator.Layer.Last, "half");
        Assert.True(animator.GetBool("lit"));                           // timeline 1 has no such marker: from the start...
        Assert.False(animator.enabled);                                 // ...timeline 2 starts after its marker
        Assert.False(animator.GetBool("deep"));
        programator.Play("none", 0, "", () => done++);
        Assert.Equal(2, done);                                          // nothing to play: called back at once
        var flash = new Programator.Animation { name = "flash" };
        flash.timeLines.Add(new Programator.TimeLine { timeline = { Elem(Programator.AnimType.SetBool, "lit") } });
        programator.animations.Add(flash);
        programator.Play("flash", (int)Programator.Layer.Layer2, "", () => done++);
        Assert.Equal(3, done);                                          // a timeline done at once calls back too
    }

    // Job 72, the dependency injector: game objects register themselves under a type and name (SliderProxy in Awake)
    // and ResolveType finds them; an unknown name throws unless null is allowed; a second registration under the same
    // key is refused; OnDestroy unregisters, and unloading the scene drops every registration.
    [Fact]
    public void InjectorResolvesWhatTheSceneRegistered()
    {
        PlayerLoop.Reset();
        var prefab = PlayerLoop.CreatePrefab("brakeSlider");
        prefab.AddComponent<SliderProxy>().sliderName = "break";
        var slider = UnityEngine.Object.Instantiate(prefab).GetComponent<SliderProxy>();
        var winCondition = new GameObject("win").AddComponent<WinConditionalController>();

        Assert.Same(slider, slider.ResolveType<SliderProxy>("break"));
        Assert.Same(winCondition, winCondition.ResolveType<WinConditionalController>());
        Assert.Throws<Exception>(() => slider.ResolveType<SliderProxy>("gas"));
        Assert.Null(slider.ResolveType<SliderProxy>("gas", true));
        Assert.Throws<ArgumentException>(() => winCondition.gameObject.AddComponent<SliderProxy>().RegisterDependency("break"));

        UnityEngine.Object.DestroyImmediate(slider.gameObject);
        Assert.Null(winCondition.ResolveType<SliderProxy>("break", true));
        UnityEngine.SceneManagement.SceneManager.LoadScene("Garage");
        PlayerLoop.Step();
        Assert.Null(DependencyInjectionExt.ResolveType<WinConditionalController>(null, "", true));
    }

    // Job 73, Encryptor: EncryptFile writes the Rijndael-encrypted file; DecryptFile and DecryptFileToMemory give the
    // content back.
    [Fact]
    public void EncryptedFileDecryptsToItsContent()
    {
        var dir = Path.Combine(Application.persistentDataPath, "encryptor");
        Directory.CreateDirectory(dir);
        string plain = Path.Combine(dir, "opponents.batch"), crypt = Path.Combine(dir, "opponents.bytes"), back = Path.Combine(dir, "back.batch");
        var content = Enumerable.Range(0, 1000).Select(i => (byte)(i * 31)).ToArray();
        File.WriteAllBytes(plain, content);

        Encryptor.EncryptFile(plain, crypt);
        Encryptor.DecryptFile(crypt, back);

        var encrypted = File.ReadAllBytes(crypt);
        Assert.Equal(1008, encrypted.Length);                           // whole 16-byte blocks, padded
        Assert.NotEqual(content, encrypted.Take(1000));
        Assert.Equal(content, File.ReadAllBytes(back));
        Assert.Equal(content, Encryptor.DecryptFileToMemory(crypt));
        Assert.Equal(content, Encryptor.DecryptBytes(encrypted));
    }

    // Job 73, RecordsGenerator: run in the project's folder it writes the ladder's batch of opponent records, each a
    // time of the asked range raced by a car of the shipped opponents tables that covers it (never the Mustang), with
    // a driver from NetworkModel/nicknames.csv and the car's rating from its quarter- and half-mile times.
    [Fact]
    public void RecordsGeneratorWritesLadderOpponentsFromTheShippedTables()
    {
        TestGame.NewPlayer();
        var src = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(Here())), "002_NetworkModel", "src");
        var batch = Path.Combine(Application.persistentDataPath, "online_ladder_opponents.batch");
        var cwd = Environment.CurrentDirectory;
        Environment.CurrentDirectory = src;
        try
        {
            var go = new GameObject("generator");
            go.SetActive(false);
            var generator = go.AddComponent<RecordsGenerator>();
            generator.fastes = 35f;
            generator.slowest = 39f;
            generator.recordsNum = 12;
            generator.saveName = batch;
            go.SetActive(true);
            PlayerLoop.Step();
        }
        finally { Environment.CurrentDirectory = cwd; }

        var records = Thrift.Transport.TMemoryBuffer.DeSerializeCompact<com.cyrevex.dragracing.protocol.ladder.BatchImport>(File.ReadAllBytes(batch)).OpponentRaceDetails;
        var nicknames = File.ReadAllLines(Path.Combine(src, "NetworkModel", "nicknames.csv"));
        Assert.Equal(12, records.Count);
        Assert.Equal(35000, records[0].RaceTimeInMillis);
        Assert.Equal(39000, records[11].RaceTimeInMillis);
        foreach (var record in records)
        {
            var info = Thrift.Transport.TMemoryBuffer.DeSerializeCompact<NetworkModel.OnlineOpponentInfo>(record.Payload);
            Assert.Contains(info.PlayerName, nicknames);
            var car = info.CarInfo;
            Assert.Contains(car.Model, new[] { "muscle_gt", "track_proto" });   // the street and race cars timed within 35-39 s there
            Assert.Equal(Opponents.Distance.Lengths.Length, car.DragTimes.Count);
            Assert.Equal(Opponents.GetRating((float)car.DragTimes[2].TypeTime[0], (float)car.DragTimes[1].TypeTime[0]), car.Rating, 3);
        }
    }

    static string Here([System.Runtime.CompilerServices.CallerFilePath] string file = "") => file;

    // Job 74: clicking a sample button spawns its effect once (AirExplosion02 up in the air, Explosion_Smoke07 on the
    // ground); frames without a click spawn nothing.
    [Fact]
    public void SampleGuiButtonsSpawnTheirEffects()
    {
        PlayerLoop.Reset();
        var gui = new GameObject("GUI").AddComponent<SampleSceneGUI>();
        var effects = new GameObject[21];
        for (int i = 1; i <= 20; i++)
        {
            effects[i] = PlayerLoop.CreatePrefab("effect" + i.ToString("00"));
            typeof(SampleSceneGUI).GetField("effect" + i.ToString("00")).SetValue(gui, effects[i]);
        }
        PlayerLoop.Step();
        int before = UnityEngine.Object.FindObjectsOfType<Transform>().Length;

        GUI.QueueClick("AirExplosion02");
        GUI.QueueClick("Explosion_Smoke07");
        PlayerLoop.Run(3);

        var spawned = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name.EndsWith("(Clone)")).ToList();
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<Transform>().Length - before);
        Assert.Equal(new Vector3(0, 3, 0), spawned.Single(g => g.name == "effect02(Clone)").transform.position);
        Assert.Equal(Vector3.zero, spawned.Single(g => g.name == "effect20(Clone)").transform.position);
    }

    // Job 75: the scrolling texture's offset runs down with the fixed-step time, and the sprite sheet shows the cell
    // for the current frame (rows from the top, wrapping after the last), both on the renderer's own material copy.
    [Fact]
    public void TexturesScrollAndStepThroughTheSpriteSheet()
    {
        PlayerLoop.Reset();
        float frame = PlayerLoop.frameTime;
        try
        {
            var shared = new Material(Shader.Find("Particles/Additive"));
            var smoke = new GameObject("smoke");
            smoke.AddComponent<MeshRenderer>().sharedMaterial = shared;
            smoke.AddComponent<AnimationScrollTexture>().Speed = 0.5f;
            var sheet = new GameObject("fire");
            sheet.AddComponent<MeshRenderer>().sharedMaterial = shared;
            sheet.AddComponent<AnimationSpriteSheet>().fps = 4;          // 4x2 cells, one per quarter second

            PlayerLoop.frameTime = 0.25f;
            PlayerLoop.Run(5);                                           // t = 1.25: cell 5, column 1 of the lower row
            var fire = sheet.GetComponent<Renderer>().material;
            Near(new Vector2(0.25f, 0f), fire.mainTextureOffset, 1e-6f);
            Near(new Vector2(0.25f, 0.5f), fire.mainTextureScale, 1e-6f);
            PlayerLoop.Run(3);                                           // t = 2: wraps to cell 0, upper row
            Near(new Vector2(0f, 0.5f), fire.mainTextureOffset, 1e-6f);

            Near(new Vector2(0, -1f), smoke.GetComponent<Renderer>().material.mainTextureOffset, 1e-4f);
            Assert.Equal(Vector2.zero, shared.mainTextureOffset);
        }
        finally { PlayerLoop.frameTime = frame; }
    }

    // Job 76: clicks on the sample scene's buttons stop and restart the camera animation, and hide and show the
    // background.
    [Fact]
    public void ClicksToggleTheCameraAnimationAndTheBackground()
    {
        PlayerLoop.Reset();
        var cam = new GameObject("Camera").AddComponent<Animation>();
        cam.clip = new AnimationClip { name = "orbit", length = 10 };
        cam.Play();
        var stop = new GameObject("StopButton").AddComponent<StopCAM>();
        stop.camAnim = cam;
        var bg = new GameObject("BG");
        var visible = new GameObject("BGButton").AddComponent<VisibleBG>();
        visible.BG = bg;
        PlayerLoop.Run(2);

        stop.SendMessage("OnMouseDown");
        visible.SendMessage("OnMouseDown");
        Assert.False(cam.isPlaying);
        Assert.False(bg.activeSelf);
        Assert.False(stop.myCheck);

        stop.SendMessage("OnMouseDown");
        visible.SendMessage("OnMouseDown");
        Assert.True(cam.isPlaying);
        Assert.Equal(0f, cam["orbit"].time, 3);                          // started again from the beginning
        Assert.True(bg.activeSelf);
        Assert.True(visible.myCheck);
    }
}
