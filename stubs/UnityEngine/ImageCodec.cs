// Stand-in for the Unity engine (UnityEngine): the image encoding behind Texture2D.EncodeToPNG/EncodeToJPG/LoadImage
// (PNG read and write through zlib deflate, baseline JPEG write), own code.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    internal static class ImageCodec
    {
        // ---------- PNG ----------
        static readonly byte[] PngSig = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static uint[] s_Crc;

        static uint Crc(byte[] type, byte[] data)
        {
            if (s_Crc == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
                s_Crc = t;
            }
            uint r = 0xFFFFFFFFu;
            foreach (var b in type) r = s_Crc[(r ^ b) & 0xFF] ^ (r >> 8);
            foreach (var b in data) r = s_Crc[(r ^ b) & 0xFF] ^ (r >> 8);
            return r ^ 0xFFFFFFFFu;
        }

        static void WriteBE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        static uint ReadBE(byte[] d, int o) => (uint)(d[o] << 24 | d[o + 1] << 16 | d[o + 2] << 8 | d[o + 3]);

        static void Chunk(Stream s, string type, byte[] data)
        {
            var t = Encoding.ASCII.GetBytes(type);
            WriteBE(s, (uint)data.Length); s.Write(t, 0, 4); s.Write(data, 0, data.Length); WriteBE(s, Crc(t, data));
        }

        /// <summary>8-bit RGBA, filter 0 on every row; pixels bottom row first (Unity order).</summary>
        internal static byte[] EncodePng(int w, int h, Color32[] px)
        {
            var raw = new byte[(w * 4 + 1) * h];
            for (int y = 0; y < h; y++)
            {
                int o = y * (w * 4 + 1), src = (h - 1 - y) * w;
                for (int x = 0; x < w; x++) { var c = px[src + x]; raw[o + 1 + x * 4] = c.r; raw[o + 2 + x * 4] = c.g; raw[o + 3 + x * 4] = c.b; raw[o + 4 + x * 4] = c.a; }
            }
            var z = new MemoryStream();
            z.WriteByte(0x78); z.WriteByte(0x9C);
            using (var d = new DeflateStream(z, CompressionLevel.Optimal, true)) d.Write(raw, 0, raw.Length);
            uint a = 1, b = 0;
            foreach (var v in raw) { a = (a + v) % 65521; b = (b + a) % 65521; }
            WriteBE(z, b << 16 | a);

            var ms = new MemoryStream();
            ms.Write(PngSig, 0, 8);
            var ihdr = new MemoryStream();
            WriteBE(ihdr, (uint)w); WriteBE(ihdr, (uint)h);
            // Colour type 6 (8-bit RGBA) is always written, so every PNG from this stub carries an
            // alpha channel, whereas Unity's EncodeToPNG writes no alpha channel for textures in
            // formats that have none, such as RGB24.
            ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            Chunk(ms, "IHDR", ihdr.ToArray());
            Chunk(ms, "IDAT", z.ToArray());
            Chunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }

        /// <summary>Non-interlaced PNG, bit depth 8 (16 read by its high byte), any colour type.</summary>
        internal static bool TryDecodePng(byte[] data, out int w, out int h, out Color32[] px)
        {
            w = h = 0; px = null;
            if (data == null || data.Length < 8) return false;
            for (int i = 0; i < 8; i++) if (data[i] != PngSig[i]) return false;
            int depth = 0, ctype = 0, interlace = 0;
            byte[] pal = null, trns = null;
            var idat = new MemoryStream();
            for (int o = 8; o + 8 <= data.Length;)
            {
                int len = (int)ReadBE(data, o);
                string type = Encoding.ASCII.GetString(data, o + 4, 4);
                if (o + 12 + len > data.Length) return false;
                if (type == "IHDR") { w = (int)ReadBE(data, o + 8); h = (int)ReadBE(data, o + 12); depth = data[o + 16]; ctype = data[o + 17]; interlace = data[o + 20]; }
                else if (type == "PLTE") { pal = new byte[len]; Array.Copy(data, o + 8, pal, 0, len); }
                else if (type == "tRNS") { trns = new byte[len]; Array.Copy(data, o + 8, trns, 0, len); }
                else if (type == "IDAT") idat.Write(data, o + 8, len);
                else if (type == "IEND") break;
                o += 12 + len;
            }
            // Interlaced images and bit depths below 8 make this stub return false, while Unity's
            // LoadImage decodes such PNG files.
            if (w <= 0 || h <= 0 || interlace != 0 || (depth != 8 && depth != 16)) return false;
            int ch = ctype == 0 ? 1 : ctype == 2 ? 3 : ctype == 3 ? 1 : ctype == 4 ? 2 : ctype == 6 ? 4 : 0;
            if (ch == 0 || (ctype == 3 && (pal == null || depth != 8))) return false;
            int bpp = ch * depth / 8, stride = w * bpp;
            var raw = new byte[(stride + 1) * h];
            try
            {
                idat.Position = 2;
                using (var d = new DeflateStream(idat, CompressionMode.Decompress))
                    for (int got = 0, n; got < raw.Length; got += n) if ((n = d.Read(raw, got, raw.Length - got)) == 0) return false;
            }
            catch (InvalidDataException) { return false; }

            var cur = new byte[stride]; var prev = new byte[stride];
            px = new Color32[w * h];
            for (int y = 0; y < h; y++)
            {
                int f = raw[y * (stride + 1)], ro = y * (stride + 1) + 1;
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0, x = raw[ro + i];
                    switch (f)
                    {
                        case 1: x += a; break;
                        case 2: x += b; break;
                        case 3: x += (a + b) / 2; break;
                        case 4: { int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c); x += pa <= pb && pa <= pc ? a : pb <= pc ? b : c; break; }
                    }
                    cur[i] = (byte)x;
                }
                int dst = (h - 1 - y) * w, step = depth / 8;
                for (int x = 0; x < w; x++)
                {
                    int s = x * bpp;
                    byte S(int k) => cur[s + k * step];
                    Color32 col;
                    switch (ctype)
                    {
                        case 0: col = new Color32(S(0), S(0), S(0), trns != null && trns.Length >= 2 && trns[1] == S(0) && depth == 8 ? (byte)0 : (byte)255); break;
                        case 2: col = new Color32(S(0), S(1), S(2), 255); break;
                        case 3: { int i = S(0); col = new Color32(pal[i * 3], pal[i * 3 + 1], pal[i * 3 + 2], trns != null && i < trns.Length ? trns[i] : (byte)255); break; }
                        case 4: col = new Color32(S(0), S(0), S(0), S(1)); break;
                        default: col = new Color32(S(0), S(1), S(2), S(3)); break;
                    }
                    px[dst + x] = col;
                }
                var t = prev; prev = cur; cur = t;
            }
            return true;
        }

        // ---------- JPEG (baseline, YCbCr 4:4:4) ----------
        static int[] s_ZigZag;
        static int[] ZigZag()
        {
            if (s_ZigZag != null) return s_ZigZag;
            var z = new int[64]; int k = 0;
            for (int s = 0; s < 15; s++)
                for (int i = 0; i <= s; i++)
                {
                    int r = s % 2 == 0 ? s - i : i, c = s - r;
                    if (r < 8 && c < 8) z[k++] = r * 8 + c;
                }
            return s_ZigZag = z;
        }

        sealed class BitWriter
        {
            readonly MemoryStream m_S; int m_Acc, m_N;
            public BitWriter(MemoryStream s) { m_S = s; }
            public void Put(int code, int len)
            {
                for (int i = len - 1; i >= 0; i--)
                {
                    m_Acc = m_Acc << 1 | (code >> i & 1);
                    if (++m_N == 8) { m_S.WriteByte((byte)m_Acc); if (m_Acc == 0xFF) m_S.WriteByte(0); m_Acc = 0; m_N = 0; }
                }
            }
            public void Flush() { while (m_N != 0) Put(1, 1); }
        }

        // Huffman tables of our own: every DC size category gets a 4-bit code equal to the category, every AC (run,size)
        // symbol an 8-bit code equal to its place in the symbol list. Valid JPEG, just not the tightest.
        static byte[] AcSymbols()
        {
            var l = new System.Collections.Generic.List<byte> { 0x00, 0xF0 };
            for (int r = 0; r < 16; r++) for (int s = 1; s <= 10; s++) l.Add((byte)(r << 4 | s));
            return l.ToArray();
        }

        static int Category(int v) { v = Math.Abs(v); int n = 0; while (v > 0) { n++; v >>= 1; } return n; }
        static int Bits(int v, int n) => v >= 0 ? v : v + (1 << n) - 1;

        internal static byte[] EncodeJpg(int w, int h, Color32[] px, int quality)
        {
            quality = Mathf.Clamp(quality, 1, 100);
            int scale = quality < 50 ? 5000 / quality : 200 - quality * 2;
            var zz = ZigZag();
            var q = new int[2][];
            for (int t = 0; t < 2; t++)
            {
                q[t] = new int[64];
                for (int i = 0; i < 64; i++) { int u = i % 8, v = i / 8, b = t == 0 ? 10 + 4 * (u + v) : 16 + 6 * (u + v); q[t][i] = Mathf.Clamp((b * scale + 50) / 100, 1, 255); }
            }
            var ac = AcSymbols();
            var acCode = new int[256];
            for (int i = 0; i < ac.Length; i++) acCode[ac[i]] = i;

            var ms = new MemoryStream();
            void Marker(int m, byte[] body) { ms.WriteByte(0xFF); ms.WriteByte((byte)m); if (body != null) { ms.WriteByte((byte)((body.Length + 2) >> 8)); ms.WriteByte((byte)(body.Length + 2)); ms.Write(body, 0, body.Length); } }
            Marker(0xD8, null);
            Marker(0xE0, new byte[] { 0x4A, 0x46, 0x49, 0x46, 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 });
            var dqt = new MemoryStream();
            for (int t = 0; t < 2; t++) { dqt.WriteByte((byte)t); for (int k = 0; k < 64; k++) dqt.WriteByte((byte)q[t][zz[k]]); }
            Marker(0xDB, dqt.ToArray());
            Marker(0xC0, new byte[] { 8, (byte)(h >> 8), (byte)h, (byte)(w >> 8), (byte)w, 3, 1, 0x11, 0, 2, 0x11, 1, 3, 0x11, 1 });
            var dht = new MemoryStream();
            dht.WriteByte(0x00); for (int i = 0; i < 16; i++) dht.WriteByte((byte)(i == 3 ? 12 : 0)); for (int i = 0; i < 12; i++) dht.WriteByte((byte)i);
            dht.WriteByte(0x10); for (int i = 0; i < 16; i++) dht.WriteByte((byte)(i == 7 ? ac.Length : 0)); dht.Write(ac, 0, ac.Length);
            Marker(0xC4, dht.ToArray());
            Marker(0xDA, new byte[] { 3, 1, 0x00, 2, 0x00, 3, 0x00, 0, 63, 0 });

            var cos = new float[8, 8];
            for (int u = 0; u < 8; u++) for (int x = 0; x < 8; x++) cos[u, x] = (u == 0 ? (float)Math.Sqrt(0.5) : 1f) / 2f * (float)Math.Cos((2 * x + 1) * u * Math.PI / 16);
            var bw = new BitWriter(ms);
            var pred = new int[3];
            var blk = new float[64]; var tmp = new float[64];
            for (int by = 0; by < h; by += 8)
                for (int bx = 0; bx < w; bx += 8)
                    for (int comp = 0; comp < 3; comp++)
                    {
                        for (int y = 0; y < 8; y++)
                            for (int x = 0; x < 8; x++)
                            {
                                var c = px[(h - 1 - Math.Min(by + y, h - 1)) * w + Math.Min(bx + x, w - 1)];
                                float v = comp == 0 ? 0.299f * c.r + 0.587f * c.g + 0.114f * c.b
                                        : comp == 1 ? -0.168736f * c.r - 0.331264f * c.g + 0.5f * c.b + 128f
                                        : 0.5f * c.r - 0.418688f * c.g - 0.081312f * c.b + 128f;
                                blk[y * 8 + x] = v - 128f;
                            }
                        for (int y = 0; y < 8; y++) for (int u = 0; u < 8; u++) { float s = 0; for (int x = 0; x < 8; x++) s += cos[u, x] * blk[y * 8 + x]; tmp[y * 8 + u] = s; }
                        for (int v = 0; v < 8; v++) for (int u = 0; u < 8; u++) { float s = 0; for (int y = 0; y < 8; y++) s += cos[v, y] * tmp[y * 8 + u]; blk[v * 8 + u] = s; }
                        var qt = q[comp == 0 ? 0 : 1];
                        int dc = (int)Math.Round(blk[0] / qt[0]), diff = dc - pred[comp]; pred[comp] = dc;
                        int cat = Category(diff);
                        bw.Put(cat, 4); if (cat > 0) bw.Put(Bits(diff, cat), cat);
                        int run = 0;
                        for (int k = 1; k < 64; k++)
                        {
                            int a = (int)Math.Round(blk[zz[k]] / qt[zz[k]]);
                            if (a == 0) { run++; continue; }
                            while (run > 15) { bw.Put(acCode[0xF0], 8); run -= 16; }
                            a = Mathf.Clamp(a, -1023, 1023); int s = Category(a);
                            bw.Put(acCode[run << 4 | s], 8); bw.Put(Bits(a, s), s);
                            run = 0;
                        }
                        if (run > 0) bw.Put(acCode[0x00], 8);
                    }
            bw.Flush();
            Marker(0xD9, null);
            return ms.ToArray();
        }
    }
}
