// Stand-in for Unity's Texture2D asset: a named placeholder, or a texture made by the game that
// keeps the pixels it is given (row by row from the bottom left, as in Unity). Nothing is drawn, so
// Apply has nothing to upload.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        private Color[] pixels = new Color[0];

        public Texture2D() { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
                for (int column = 0; column < blockWidth; column++)
                    block[row * blockWidth + column] = pixels[(y + row) * width + x + column];
            return block;
        }

        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }

        public void Apply() { }
    }
}
