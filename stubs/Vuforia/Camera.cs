// Stand-in for Vuforia's camera: the device is initialised at start (back camera), can be
// started, stopped and swapped, and gives the picture the player set (an 8-bit grayscale PGM
// file) only while it is started and its frame format is set.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Vuforia
{
    public class Image
    {
        public enum PIXEL_FORMAT { UNKNOWN_FORMAT, RGB565, RGB888, GRAYSCALE, YUV, RGBA8888, INDEXED }
        public byte[] Pixels { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int BufferWidth { get { return Width; } }
        public int BufferHeight { get { return Height; } }

        /// <summary>Reads a binary (P5) PGM file of 8-bit pixels.</summary>
        public static Image FromPgm(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            var fields = new List<string>();
            int at = 0;
            while (fields.Count < 4)
            {
                while (char.IsWhiteSpace((char)data[at])) at++;
                if (data[at] == '#') { while (data[at] != '\n') at++; continue; }
                var field = new StringBuilder();
                while (!char.IsWhiteSpace((char)data[at])) field.Append((char)data[at++]);
                fields.Add(field.ToString());
            }
            if (fields[0] != "P5" || fields[3] != "255") throw new InvalidDataException(path + " is not an 8-bit binary PGM file");
            int width = int.Parse(fields[1]), height = int.Parse(fields[2]);
            byte[] pixels = new byte[width * height];
            System.Array.Copy(data, at + 1, pixels, 0, pixels.Length);
            return new Image { Pixels = pixels, Width = width, Height = height };
        }
    }

    public class CameraDevice
    {
        public enum CameraDirection { CAMERA_DEFAULT, CAMERA_BACK, CAMERA_FRONT }
        public enum FocusMode { FOCUS_MODE_NORMAL, FOCUS_MODE_TRIGGERAUTO, FOCUS_MODE_CONTINUOUSAUTO, FOCUS_MODE_INFINITY, FOCUS_MODE_MACRO }

        public static CameraDevice Instance { get; private set; } = new CameraDevice();

        /// <summary>What the camera sees, set by the player; null for nothing.</summary>
        public static Image Picture;

        bool mInitialized = true, mActive;
        CameraDirection mDirection = CameraDirection.CAMERA_BACK;
        readonly HashSet<Image.PIXEL_FORMAT> mFormats = new HashSet<Image.PIXEL_FORMAT>();
        public FocusMode CurrentFocusMode { get; private set; }

        /// <summary>A new camera device, as the app finds at its start.</summary>
        public static void Reset() { Instance = new CameraDevice(); Picture = null; }

        public bool Init(CameraDirection direction)
        {
            if (mInitialized) return false;
            mInitialized = true;
            mDirection = direction;
            return true;
        }

        public bool Deinit()
        {
            if (!mInitialized) return false;
            mActive = false;
            mInitialized = false;
            mFormats.Clear();
            return true;
        }

        public bool Start()
        {
            if (!mInitialized) return false;
            mActive = true;
            return true;
        }

        public bool Stop()
        {
            if (!mActive) return false;
            mActive = false;
            return true;
        }

        public bool IsActive() { return mActive; }
        public CameraDirection GetCameraDirection() { return mDirection; }

        public bool SetFrameFormat(Image.PIXEL_FORMAT format, bool enabled)
        {
            if (enabled) mFormats.Add(format); else mFormats.Remove(format);
            return true;
        }

        /// <summary>The front camera has no continuous autofocus.</summary>
        public bool SetFocusMode(FocusMode mode)
        {
            if (mode == FocusMode.FOCUS_MODE_CONTINUOUSAUTO && mDirection == CameraDirection.CAMERA_FRONT) return false;
            CurrentFocusMode = mode;
            return true;
        }

        public Image GetCameraImage(Image.PIXEL_FORMAT format)
        {
            return mActive && mFormats.Contains(format) ? Picture : null;
        }
    }
}
