// Stand-in for Bass.Net and the BASS audio library: only the members that frmPreviewMP3 calls.
// There is no sound output here: the device only records its init, and a playing channel's
// position moves on with real time while NLayer decodes the MP3 up to that position.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using NLayer;

namespace Un4seen.Bass
{
    public enum BASSInit { BASS_DEVICE_DEFAULT }

    public enum BASSFlag { BASS_DEFAULT }

    public enum BASSError { BASS_OK, BASS_ERROR_FILEOPEN, BASS_ERROR_HANDLE, BASS_ERROR_INIT, BASS_ERROR_ALREADY, BASS_ERROR_FILEFORM }

    public static class BassNet
    {
        static bool reminded;

        /// <summary>No key is accepted: this library never counts as registered and says so once.</summary>
        public static void Registration(string email, string registrationKey)
        {
            if (reminded) return;
            reminded = true;
            Console.WriteLine("Bass.Net is unregistered: " + email + " has no valid registration key.");
        }
    }

    public static class Bass
    {
        /// <summary>Number of mono samples that the visuals read at the play position.</summary>
        const int WindowSize = 1024;

        class Channel
        {
            public MpegFile Mpeg;
            public Stopwatch Clock = new Stopwatch();
            public long Frames;
            public float[] Window = new float[WindowSize];
        }

        static bool initialized;
        static int lastHandle;
        static BASSError error;
        static readonly Dictionary<int, Channel> channels = new Dictionary<int, Channel>();

        static bool Result(BASSError code)
        {
            error = code;
            return code == BASSError.BASS_OK;
        }

        static int Failed(BASSError code)
        {
            error = code;
            return 0;
        }

        public static bool BASS_Init(int device, int freq, BASSInit flags, IntPtr win)
        {
            if (initialized) return Result(BASSError.BASS_ERROR_ALREADY);
            initialized = true;
            return Result(BASSError.BASS_OK);
        }

        public static bool BASS_Free()
        {
            if (!initialized) return Result(BASSError.BASS_ERROR_INIT);
            foreach (Channel channel in channels.Values) channel.Mpeg.Dispose();
            channels.Clear();
            initialized = false;
            return Result(BASSError.BASS_OK);
        }

        public static int BASS_StreamCreateFile(string file, long offset, long length, BASSFlag flags)
        {
            if (!initialized) return Failed(BASSError.BASS_ERROR_INIT);
            try
            {
                channels[++lastHandle] = new Channel { Mpeg = new MpegFile(file) };
            }
            catch (InvalidDataException)
            {
                return Failed(BASSError.BASS_ERROR_FILEFORM);
            }
            catch (Exception)
            {
                return Failed(BASSError.BASS_ERROR_FILEOPEN);
            }
            Result(BASSError.BASS_OK);
            return lastHandle;
        }

        public static bool BASS_ChannelPlay(int handle, bool restart)
        {
            Channel channel;
            if (!channels.TryGetValue(handle, out channel)) return Result(BASSError.BASS_ERROR_HANDLE);
            channel.Clock.Start();
            return Result(BASSError.BASS_OK);
        }

        public static bool BASS_StreamFree(int handle)
        {
            Channel channel;
            if (!channels.TryGetValue(handle, out channel)) return Result(BASSError.BASS_ERROR_HANDLE);
            channel.Mpeg.Dispose();
            channels.Remove(handle);
            return Result(BASSError.BASS_OK);
        }

        public static BASSError BASS_ErrorGetCode()
        {
            return error;
        }

        /// <summary>
        /// The last WindowSize mono samples before the channel's play position, decoding on up to it;
        /// null when the channel is not playing or has reached its end.
        /// </summary>
        internal static float[] ReadWindow(int handle)
        {
            Channel channel;
            if (!channels.TryGetValue(handle, out channel) || !channel.Clock.IsRunning) return null;
            int count = channel.Mpeg.Channels;
            float[] buffer = new float[WindowSize * count];
            long target = (long)(channel.Clock.Elapsed.TotalSeconds * channel.Mpeg.SampleRate);
            while (channel.Frames < target)
            {
                int frames = channel.Mpeg.ReadSamples(buffer, 0, (int)Math.Min(target - channel.Frames, WindowSize) * count) / count;
                if (frames == 0)
                {
                    channel.Clock.Stop();
                    return null;
                }
                float[] window = channel.Window;
                Array.Copy(window, frames, window, 0, WindowSize - frames);
                for (int i = 0; i < frames; i++)
                {
                    float sum = 0;
                    for (int c = 0; c < count; c++) sum += buffer[i * count + c];
                    window[WindowSize - frames + i] = sum / count;
                }
                channel.Frames += frames;
            }
            return channel.Window;
        }
    }
}
