using System;
using System.Collections;
using System.Text;
using System.Drawing;
using System.IO;

namespace TorlaVel {
    public class PrintText {
        public PrintText(string text, Font font) : this(text, font, new StringFormat()) { }

        public PrintText(string text, Font font, StringFormat stringFormat) {
            Text = text;
            Font = font;
            StringFormat = stringFormat;
        }

        public string Text { get; set; }
        public Font Font { get; set; }
        public StringFormat StringFormat { get; set; }

        /// <summary>
        /// Obtiene el logo como comandos de imagen de bits, para ser impreso como imagen 
        /// en la impresora de Tickets.
        /// </summary>
        /// <returns> String con los comandos de impresión del logo. </returns>
        public string GetLogo() {
            string base64_byte = "";

            // The logo is read from a fixed path; callers must handle null when the file is
            // absent.
            if(!File.Exists("C:\\bitmap.bmp"))
                return null;

            BitmapData bitmapData = this.GetBitmapData(@"C:\bitmap.bmp");

            BitArray dots = bitmapData.Dots;
            byte[] width = BitConverter.GetBytes(bitmapData.Width);
            int offset = 0;

            MemoryStream stream = new MemoryStream();

            using (BinaryWriter bw = new BinaryWriter(stream)) {
                bw.Write((char)0x1B);
                bw.Write('@');

                bw.Write((char)0x1B);
                // Line spacing of 24 dots matches the band height, so consecutive bands print
                // without gaps.
                bw.Write('3');
                bw.Write((byte)24);


                while (offset < bitmapData.Height) {
                    bw.Write((char)0x1B);
                    bw.Write('*');         // bit-image mode
                    // In mode 33 every column carries 3 bytes, or 24 vertical dots. The width is
                    // sent as its two lowest bytes, so it must stay below 65536.
                    bw.Write((byte)33);          // 24-dot double-density
                    bw.Write(width[0]);  // width low byte
                    bw.Write(width[1]);  // width high byte

                    for (int x = 0; x < bitmapData.Width; ++x) {
                        for (int k = 0; k < 3; ++k) {
                            byte slice = 0;
                            for (int b = 0; b < 8; ++b) {
                                // Offset is always a multiple of 24, so y equals offset + 8k + b;
                                // for offset 48, k 2 and b 5, y is 69.
                                int y = (((offset / 8) + k) * 8) + b;
                                // Calculate the location of the pixel we want in the bit array.
                                // It'll be at (y * width) + x.
                                int i = (y * bitmapData.Width) + x;

                                // If the image is shorter than 24 dots, pad with zero.
                                bool v = false;
                                if (i < dots.Length) {
                                    v = dots[i];
                                }
                                // The topmost dot of each 8-dot slice goes in the most significant
                                // bit.
                                slice |= (byte)((v ? 1 : 0) << (7 - b));
                            }

                            bw.Write(slice);
                        }
                    }
                    offset += 24;
                    // The line feed advances the paper by one 24-dot band.
                    bw.Write((char)10);
                }

                // Restore the line spacing to the default of 30 dots.
                bw.Write((char)27);
                bw.Write('3');
                bw.Write((byte)30);
                bw.Flush();
            }

            byte[] bytes = stream.ToArray();
            // Each byte becomes the one char of the same value (Latin-1), so the receiver gets the
            // bytes back unchanged by converting with the same encoding.
            return base64_byte + Encoding.GetEncoding(28591).GetString(bytes);
        }

        /// <summary>
        /// Convierte una imagen en una matriz de puntos blanco/negro escalada a 570 puntos de ancho.
        /// </summary>
        /// <param name="bmpFileName">Ruta del archivo png o bmp</param>
        public BitmapData GetBitmapData(string bmpFileName) {
            using (var bitmap = (Bitmap)Image.FromFile(bmpFileName)) {
                int threshold = 127;
                int index = 0;
                double multiple = 570;
                // For a 285-pixel-wide image, scale is 2.0 and output is 570 dots wide; each dot
                // samples the source pixel at (x / scale, y / scale).
                double scale = multiple / bitmap.Width;
                int Average(Color c) => (int)(c.R * 0.30 + c.G * 0.59 + c.B * 0.11);
                Color GetPixel(int x, int y) => bitmap.GetPixel((int)(x / scale), (int)(y / scale));
                int height = (int)(bitmap.Height * scale);
                int width = (int)(bitmap.Width * scale);
                // Dots are stored row by row, so index equals y * width + x, the layout GetLogo
                // reads.
                int dimensions = width * height;

                var dots = new BitArray(dimensions);
                for (int y = 0; y < height; ++y)
                    for (int x = 0; x < width; ++x) {
                        var color = GetPixel(x, y);
                        int luminance = Average(color);
                        // Pixels darker than 127 on the 0 to 255 weighted scale become printed
                        // dots.
                        dots[index] = (luminance < threshold);
                        index++;
                    }
                return new BitmapData() {
                    Dots = dots,
                    Height = (int)(bitmap.Height * scale),
                    Width = (int)(bitmap.Width * scale)
                };
            }
        }

        public class BitmapData {
            public BitArray Dots { get; set; }
            public int Height { get; set; }
            public int Width { get; set; }
        }
    }
}
