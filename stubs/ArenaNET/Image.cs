// Stand-in for the image buffers and the image factory of the camera library ArenaNET.
using System;
using Sdcb.SimdCodecs.Abstractions;
using Sdcb.SimdCodecs.Qoi;

namespace ArenaNET
{
    public enum EPfncFormat : UInt64
    {
        PfncFormat_BGR8 = 0x02180015
    }

    public interface IBuffer
    {
        byte[] DataArray { get; }
        UInt64 SizeFilled { get; }
    }

    public interface IImage : IBuffer
    {
        uint Width { get; }
        uint Height { get; }
        uint BitsPerPixel { get; }
        bool IsIncomplete { get; }
        UInt64 FrameId { get; }
    }

    public interface ICompressedImage : IBuffer
    {
    }

    class Image : IImage
    {
        public Image(byte[] data, uint width, uint height, uint bitsPerPixel, UInt64 frameId = 0)
        {
            DataArray = data;
            Width = width;
            Height = height;
            BitsPerPixel = bitsPerPixel;
            FrameId = frameId;
        }

        public byte[] DataArray { get; }
        public UInt64 SizeFilled => (UInt64)DataArray.Length;
        public uint Width { get; }
        public uint Height { get; }
        public uint BitsPerPixel { get; }
        /// <summary>
        /// Always false in this stub, whereas the library reports true for an image whose data
        /// arrived incomplete.
        /// </summary>
        public bool IsIncomplete => false;
        public UInt64 FrameId { get; }
    }

    class CompressedImage : ICompressedImage
    {
        public CompressedImage(byte[] data)
        {
            DataArray = data;
        }

        public byte[] DataArray { get; }
        public UInt64 SizeFilled => (UInt64)DataArray.Length;
    }

    public static class ImageFactory
    {
        public static IImage Create(byte[] data, uint width, uint height, EPfncFormat pixelFormat)
        {
            return new Image((byte[])data.Clone(), width, height, Arena.GetBitsPerPixel((UInt64)pixelFormat));
        }

        // QOI_Mono8 frames decode back to Mono8.
        public static IImage DecompressImage(ICompressedImage compressedImage)
        {
            QoiInfo info = QoiDecoder.ReadInfo(compressedImage.DataArray);
            byte[] pixels = new byte[info.Width * info.Height];
            QoiDecoder.DecodeTo(compressedImage.DataArray, pixels, PixelFormat.Gray8, 0);
            return new Image(pixels, (uint)info.Width, (uint)info.Height, 8);
        }

        // Images made here are managed arrays, so there is nothing to release.
        public static void Destroy(IImage image)
        {
        }
    }
}
