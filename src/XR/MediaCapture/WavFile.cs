/*
 * FromClip writes a 44-byte RIFF/WAVE header and then each sample as a little-endian 16-bit
 * integer, which BinaryWriter always uses. ToClip reads the channel count, rate and data size back
 * from the fixed offsets of that header, so it only reads files laid out exactly as FromClip
 * writes them.
 */
using System;
using System.IO;
using UnityEngine;

namespace XR.MediaCapture
{
    /// <summary>
    /// Audio comments as WAV files: 16-bit PCM.
    /// </summary>
    public static class WavFile
    {
        public static byte[] FromClip(AudioClip clip)
        {
            // The samples of all channels, interleaved, so the length is frames times channels.
            float[] samples = new float[clip.samples * clip.channels];
            clip.GetData(samples, 0);
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write("RIFF".ToCharArray());
                // RIFF size is the data bytes plus 36: the 4 of "WAVE", the 24-byte fmt chunk and
                // the 8-byte data chunk header.
                writer.Write(36 + samples.Length * 2);
                writer.Write("WAVEfmt ".ToCharArray());
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)clip.channels);
                writer.Write(clip.frequency);
                // Byte rate is rate × channels × 2 bytes: 44100 Hz stereo gives 176400.
                writer.Write(clip.frequency * clip.channels * 2);
                writer.Write((short)(clip.channels * 2));
                writer.Write((short)16);
                writer.Write("data".ToCharArray());
                writer.Write(samples.Length * 2);
                foreach (float sample in samples)
                {
                    // Clamped to [-1, 1], then scaled by 32767 and truncated: 0.5 gives 16383.5,
                    // which is written as 16383.
                    writer.Write((short)(Mathf.Clamp(sample, -1f, 1f) * short.MaxValue));
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// The clip of a file written by FromClip.
        /// </summary>
        public static AudioClip ToClip(byte[] wav, string name)
        {
            int channels = BitConverter.ToInt16(wav, 22), frequency = BitConverter.ToInt32(wav, 24);
            // Offsets 22, 24 and 40 are where FromClip wrote the channel count, the rate and the
            // data byte count, and the samples start at byte 44.
            float[] samples = new float[BitConverter.ToInt32(wav, 40) / 2];
            for (int i = 0; i < samples.Length; i++)
            {
                samples[i] = BitConverter.ToInt16(wav, 44 + i * 2) / (float)short.MaxValue;
            }
            // The length given is frames per channel: 88200 stereo samples give 44100 frames.
            AudioClip clip = AudioClip.Create(name, samples.Length / channels, channels, frequency, false);
            clip.SetData(samples, 0);
            return clip;
        }
    }
}
