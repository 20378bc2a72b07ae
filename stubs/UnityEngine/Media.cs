// Stand-in for the Unity engine's media: textures with no pixels (blank, transparent black) and their
// PNG files, screenshots of the screen (blank, as nothing is rendered here), sound clips, the machine's
// microphone (silent, timed by the frame clock) and the video player, which plays the screen
// recordings written below.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// An image: only its size is kept, every pixel is transparent black.
    /// </summary>
    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; internal set; }

        public int height { get; internal set; }
    }

    /// <summary>
    /// Textures to and from PNG files: a texture is written as a real PNG of its blank pixels, and a
    /// PNG read gives the texture its size.
    /// </summary>
    public static class ImageConversion
    {
        private static readonly byte[] _signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
        private static readonly uint[] _crcTable = MakeCrcTable();

        /// <summary>
        /// A PNG of the texture: 8-bit RGBA, every pixel 0.
        /// </summary>
        public static byte[] EncodeToPNG(this Texture2D texture)
        {
            using (MemoryStream png = new MemoryStream())
            {
                png.Write(_signature, 0, _signature.Length);
                byte[] header = new byte[13];
                WriteBigEndian(header, 0, (uint)texture.width);
                WriteBigEndian(header, 4, (uint)texture.height);
                header[8] = 8;  // bits a channel
                header[9] = 6;  // red, green, blue and alpha
                WriteChunk(png, "IHDR", header);
                using (MemoryStream pixels = new MemoryStream())
                {
                    using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
                    {
                        // Each row: a filter byte (0, none), then four zero bytes a pixel.
                        byte[] row = new byte[1 + 4 * Math.Max(texture.width, 0)];
                        for (int y = 0; y < texture.height; y++)
                        {
                            zlib.Write(row, 0, row.Length);
                        }
                    }
                    WriteChunk(png, "IDAT", pixels.ToArray());
                }
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        /// <summary>
        /// Reads a PNG's size into the texture; false, and the texture unchanged, when the data is not a
        /// PNG starting with its header.
        /// </summary>
        public static bool LoadImage(this Texture2D texture, byte[] data)
        {
            if (data == null || data.Length < 24)
            {
                return false;
            }
            for (int i = 0; i < _signature.Length; i++)
            {
                if (data[i] != _signature[i])
                {
                    return false;
                }
            }
            if (data[12] != 'I' || data[13] != 'H' || data[14] != 'D' || data[15] != 'R')
            {
                return false;
            }
            texture.width = (int)ReadBigEndian(data, 16);
            texture.height = (int)ReadBigEndian(data, 20);
            return true;
        }

        private static void WriteChunk(Stream png, string type, byte[] data)
        {
            byte[] typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
            byte[] number = new byte[4];
            WriteBigEndian(number, 0, (uint)data.Length);
            png.Write(number, 0, 4);
            png.Write(typeBytes, 0, 4);
            png.Write(data, 0, data.Length);
            uint crc = Crc(0xFFFFFFFFu, typeBytes);
            crc = Crc(crc, data) ^ 0xFFFFFFFFu;
            WriteBigEndian(number, 0, crc);
            png.Write(number, 0, 4);
        }

        private static uint Crc(uint crc, byte[] bytes)
        {
            foreach (byte b in bytes)
            {
                crc = _crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }

        private static uint[] MakeCrcTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }

        private static void WriteBigEndian(byte[] bytes, int offset, uint value)
        {
            bytes[offset] = (byte)(value >> 24);
            bytes[offset + 1] = (byte)(value >> 16);
            bytes[offset + 2] = (byte)(value >> 8);
            bytes[offset + 3] = (byte)value;
        }

        private static uint ReadBigEndian(byte[] bytes, int offset)
        {
            return (uint)bytes[offset] << 24 | (uint)bytes[offset + 1] << 16 | (uint)bytes[offset + 2] << 8 | bytes[offset + 3];
        }
    }

    /// <summary>
    /// Screenshots: the screen here is never drawn, so a screenshot is a blank texture of its size.
    /// </summary>
    public static class ScreenCapture
    {
        public static Texture2D CaptureScreenshotAsTexture() => new Texture2D(Screen.width, Screen.height);
    }

    /// <summary>
    /// A sound: a buffer of samples (silence unless set), channels interleaved. A clip made with new
    /// is empty: no samples, one channel at 44100 Hz.
    /// </summary>
    public class AudioClip : Object
    {
        private float[] _data = new float[0];

        public int samples { get; private set; }

        public int channels { get; private set; } = 1;

        public int frequency { get; private set; } = 44100;

        /// <summary>
        /// The clip's length in seconds.
        /// </summary>
        public float length => (float)samples / frequency;

        /// <summary>
        /// A silent clip of the given size.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, _data = new float[lengthSamples * channels] };
        }

        /// <summary>
        /// Copies the clip's values from a sample on into the array.
        /// </summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            Array.Copy(_data, offsetSamples * channels, data, 0, data.Length);
            return true;
        }

        /// <summary>
        /// Copies the array into the clip from a sample on.
        /// </summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, _data, offsetSamples * channels, data.Length);
            return true;
        }
    }

    /// <summary>
    /// The machine's microphone, there while EngineHost.HasMicrophone is: it records silence, its
    /// position following the frame clock. One recording at a time; a null or empty name is the
    /// microphone.
    /// </summary>
    public static class Microphone
    {
        private const string DeviceName = "Microphone";
        private static AudioClip _clip;
        private static bool _loop;
        private static int _lengthSec;
        private static float _start;
        private static bool _ended;
        private static int _endPosition;

        public static string[] devices => EngineHost.HasMicrophone ? new[] { DeviceName } : new string[0];

        /// <summary>
        /// Starts recording into a new silent clip of the given length (replacing any recording);
        /// null, with an error logged, when there is no such device.
        /// </summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            if (!IsDevice(deviceName))
            {
                Debug.LogError("Microphone: no device found");
                return null;
            }
            _clip = AudioClip.Create(DeviceName, lengthSec * frequency, 1, frequency, false);
            _loop = loop;
            _lengthSec = lengthSec;
            _start = Time.time;
            _ended = false;
            _endPosition = 0;
            return _clip;
        }

        public static void End(string deviceName)
        {
            if (IsDevice(deviceName) && _clip != null && !_ended)
            {
                _endPosition = Position();
                _ended = true;
            }
        }

        /// <summary>
        /// True from Start until End, or until the clip is full when it does not loop.
        /// </summary>
        public static bool IsRecording(string deviceName)
        {
            return IsDevice(deviceName) && _clip != null && !_ended && (_loop || Frames() < _lengthSec * 60L);
        }

        /// <summary>
        /// The samples recorded so far, at most the clip's; after End, those reached at End.
        /// </summary>
        public static int GetPosition(string deviceName)
        {
            if (!IsDevice(deviceName) || _clip == null)
            {
                return 0;
            }
            return _ended ? _endPosition : Position();
        }

        /// <summary>
        /// Forgets the recording, as closing the player would.
        /// </summary>
        internal static void Clear()
        {
            _clip = null;
            _ended = false;
            _endPosition = 0;
        }

        private static int Position() => (int)Math.Min(Frames() * _clip.frequency / 60, _clip.samples);

        /// <summary>
        /// The engine frames (of 1/60 s) since Start: Time.time is a float sum of frames, so it is
        /// rounded to whole frames, and a second of frames gives exactly a second of samples.
        /// </summary>
        private static long Frames() => (long)Math.Round((Time.time - _start) * 60.0);

        private static bool IsDevice(string deviceName)
        {
            return EngineHost.HasMicrophone && (string.IsNullOrEmpty(deviceName) || deviceName == DeviceName);
        }
    }
}

namespace UnityEngine.Video
{
    /// <summary>
    /// Plays a video file (a screen recording): its time advances a frame's time each frame while it
    /// plays, up to the video's length, where it stops.
    /// </summary>
    public class VideoPlayer : Behaviour
    {
        private static readonly List<VideoPlayer> _playing = new List<VideoPlayer>();

        [SerializeField] private string _url;
        private bool _isPrepared;
        private bool _isPlaying;
        private double _length;
        private double _time;

        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler loopPointReached;

        /// <summary>
        /// The file to play; a new one is prepared again.
        /// </summary>
        public string url
        {
            get { return _url; }
            set
            {
                _url = value;
                _isPrepared = false;
                _isPlaying = false;
                _time = 0;
            }
        }

        /// <summary>
        /// Reads the video's length, when the url names an existing file.
        /// </summary>
        public void Prepare()
        {
            if (File.Exists(_url))
            {
                _length = ScreenRecording.ScreenRecorder.ReadLength(_url);
                _isPrepared = true;
            }
        }

        /// <summary>
        /// Plays from where it is (from the start when at the end), preparing first if needed.
        /// </summary>
        public void Play()
        {
            if (!_isPrepared)
            {
                Prepare();
            }
            if (_isPrepared)
            {
                _time = _time >= _length ? 0 : _time;
                _isPlaying = true;
                _playing.Remove(this);
                _playing.Add(this);
            }
        }

        public void Pause()
        {
            _isPlaying = false;
        }

        /// <summary>
        /// Moves every playing, enabled player on by a frame; a player reaching its end stops there and
        /// raises loopPointReached. EngineHost calls it once a frame.
        /// </summary>
        internal static void AdvancePlaying()
        {
            _playing.RemoveAll(player => player._destroyed || !player._isPlaying);
            foreach (VideoPlayer player in _playing.ToArray())
            {
                if (player.isActiveAndEnabled)
                {
                    player._time += Time.deltaTime;
                    if (player._time >= player._length)
                    {
                        player._time = player._length;
                        player._isPlaying = false;
                        EngineHost.Call(() => player.loopPointReached?.Invoke(player));
                    }
                }
            }
        }
    }
}

// Stand-in for the screen-recording plug-in (Unity has no run-time video writer): it records the
// screen and the microphone's sound into a video file. Here the screen is blank and the sound silent,
// so the file is one text line giving the screen's size and the frames recorded, at 30 a second,
// which the stand-in's VideoPlayer reads back.
namespace ScreenRecording
{
    /// <summary>
    /// Records the screen, with the microphone's sound, to a video file: one recording at a time.
    /// </summary>
    public static class ScreenRecorder
    {
        private const int FramesPerSecond = 30;
        private static string _path;
        private static float _start;

        /// <summary>
        /// Starts recording to a file; false, and nothing written, when there is no microphone.
        /// </summary>
        public static bool StartRecording(string path)
        {
            _path = path;
            _start = UnityEngine.Time.time;
            return UnityEngine.EngineHost.HasMicrophone;
        }

        /// <summary>
        /// Stops the recording and writes its file.
        /// </summary>
        public static void StopRecording()
        {
            // Time.time is a float sum of 1/60 s frames: the time is taken in whole engine frames, so
            // that two seconds of frames give exactly 60 video frames.
            int frames = (int)(Math.Round((UnityEngine.Time.time - _start) * 60.0) * FramesPerSecond / 60.0);
            File.WriteAllText(_path, "VIDEO " + UnityEngine.Screen.width + "x" + UnityEngine.Screen.height + " " + frames + " frames at " + FramesPerSecond + " fps\n");
        }

        /// <summary>
        /// A recording's length in seconds: its frames over 30.
        /// </summary>
        internal static double ReadLength(string path) => double.Parse(File.ReadAllText(path).Split(' ')[2]) / FramesPerSecond;
    }
}
