// Stand-in for UnityEngine's textures: their size and the pixels written to them (mip 0 only; nothing is uploaded).
using System;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4 }

    public enum FilterMode { Point = 0, Bilinear = 1 }

    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;

        internal static void CheckMip(int miplevel)
        {
            if (miplevel != 0) throw new NotSupportedException("Only mip level 0 is kept by the stand-in.");
        }
    }

    public sealed class Texture2D : Texture
    {
        Color[] _pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        public Color[] GetPixels(int miplevel)
        {
            CheckMip(miplevel);
            return (Color[])_pixels.Clone();
        }

        /// <summary>RGBA32: four bytes a pixel, rows from the bottom, as Unity reads them.</summary>
        public void LoadRawTextureData(byte[] data)
        {
            if (data.Length < _pixels.Length * 4) throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
            for (int i = 0; i < _pixels.Length; i++)
                _pixels[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
        }

        /// <summary>
        /// Unity uploads the pixels to the GPU here and builds mipmaps when the texture has them.
        /// This stub keeps no GPU copy and no mip levels.
        /// </summary>
        public void Apply() { }
    }

    public sealed class Texture2DArray : Texture
    {
        internal readonly Color[][] Layers;

        public Texture2DArray(int width, int height, int depth, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width;
            this.height = height;
            Layers = new Color[depth][];
            for (int i = 0; i < depth; i++) Layers[i] = new Color[width * height];
        }

        public void SetPixels(Color[] colors, int arrayElement, int miplevel)
        {
            CheckMip(miplevel);
            if (colors.Length != width * height) throw new ArgumentException("SetPixels: the array's size does not match the texture's.");
            Layers[arrayElement] = (Color[])colors.Clone();
        }

        public void Apply() { }
    }
}
