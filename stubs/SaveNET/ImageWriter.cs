// Stand-in for the image writer of the image-saving library SaveNET. After SetPng it writes 8-bit
// data as a grey PNG; for a .jpg name, a JPEG of 8-bit grey or 24-bit BGR8 colour data.
using System;
using System.IO;
using Sdcb.SimdCodecs.Jpeg;
using Sdcb.SimdCodecs.Png;

namespace SaveNET
{
    public class ImageParams
    {
        // The fourth argument changes nothing for the formats written here.
        public ImageParams(uint width, uint height, uint bitsPerPixel, bool interleaved = true)
        {
            Width = width;
            Height = height;
            BitsPerPixel = bitsPerPixel;
        }

        public uint Width { get; }
        public uint Height { get; }
        public uint BitsPerPixel { get; }
    }

    public class ImageWriter
    {
        private readonly ImageParams m_params;
        private readonly string m_fileName;
        private bool m_png;
        private string m_lastFileName;

        public ImageWriter(ImageParams imageParams, string fileName)
        {
            m_params = imageParams;
            m_fileName = fileName;
        }

        // The compression level and interlacing are left to the encoder.
        public void SetPng(string extension, int compression, bool interlaced)
        {
            m_png = true;
        }

        public void Save(byte[] data, bool createDirectories = true)
        {
            int width = (int)m_params.Width;
            int height = (int)m_params.Height;
            int channels = (int)m_params.BitsPerPixel / 8;
            if (channels != 1 && channels != 3)
                throw new NotSupportedException(String.Format("{0} bits per pixel cannot be saved", m_params.BitsPerPixel));
            byte[] pixels = new byte[width * height * channels];
            Array.Copy(data, pixels, pixels.Length);
            // BGR8 is stored blue first; the encoders take red first.
            for (int i = 0; channels == 3 && i < pixels.Length; i += 3)
            {
                (pixels[i], pixels[i + 2]) = (pixels[i + 2], pixels[i]);
            }

            string extension = Path.GetExtension(m_fileName).ToLowerInvariant();
            byte[] file;
            if (m_png)
                file = PngWriter.EncodeGray8(pixels, width, height, new PngWriteOptions());
            else if (extension == ".jpg" || extension == ".jpeg")
                file = JpegEncoder.Encode(pixels, width, height, channels, new JpegEncodeOptions { Quality = 95, Subsampling = JpegSubsampling.Chroma444 });
            else
                throw new NotSupportedException(String.Format("No image format for {0}", m_fileName));

            string folder = Path.GetDirectoryName(m_fileName);
            if (createDirectories && !String.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            File.WriteAllBytes(m_fileName, file);
            m_lastFileName = m_fileName;
        }

        public string GetLastFileName() => m_lastFileName;

        public static void SaveRawData(string fileName, byte[] data, UInt32 size)
        {
            using (FileStream stream = File.Create(fileName))
            {
                stream.Write(data, 0, (int)size);
            }
        }
    }
}
