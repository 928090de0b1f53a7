using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;

namespace Lorvora
{
	// This is a static class used for all loaded files
	public class Filef
	{
		public static T JSONBytesToObject<T>(byte[] bytes)
		{
			if (bytes == null || bytes.Length < 1)
				return default(T);
				
			return JsonUtility.FromJson<T>(Encoding.UTF8.GetString(bytes));
		}
		
		public static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
		{
			DirectoryInfo dir = new DirectoryInfo(sourceDirName);
			
			if (!dir.Exists)
				throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
			
			DirectoryInfo[] dirs = dir.GetDirectories();
			
			if (!Directory.Exists(destDirName))
				Directory.CreateDirectory(destDirName);
			
			FileInfo[] files = dir.GetFiles();
			
			foreach (FileInfo file in files)
			{
				string temppath = Path.Combine(destDirName, file.Name);
				file.CopyTo(temppath, false);
			}
			
			if (copySubDirs)
			{
				foreach(DirectoryInfo subdir in dirs)
				{
					string temppath = Path.Combine(destDirName, subdir.Name);
					DirectoryCopy(subdir.FullName, temppath, copySubDirs);
				}
			}
		}
		
		public static void ClearDirectory(string path)
		{
			try
			{
				DirectoryInfo directory = new DirectoryInfo(path);
				foreach (FileInfo file in directory.EnumerateFiles())
					file.Delete();
					
				foreach (DirectoryInfo subdirectory in directory.EnumerateDirectories())
					subdirectory.Delete(true);
			}
			catch (DirectoryNotFoundException)
			{
				// the directory does not exist.
				
			}
		}
		
		public static AudioClip BytesToAudioClip(string clipName, byte[] bytes)
		{
			if (bytes == null || bytes.Length < 44) // 44: Wav fileheader length;
				return null;
				
            WAV wav = new WAV(bytes);
            AudioClip audioClip = AudioClip.Create(clipName, wav.sampleCount, wav.channelCount, wav.frequency, false);
            audioClip.SetData(wav.samples, 0);
			return audioClip;
		}
		
        public class WAV
        {
            // convert two bytes to one float in the range -1 to 1
            static float bytesToFloat(byte firstByte, byte secondByte)
            {
                // convert two bytes to one short (little endian)
                short s = (short)((secondByte << 8) | firstByte);
                // convert to range from -1 to (just below) 1
                return s / 32768.0f;
            }

            static int bytesToInt(byte[] bytes, int offset = 0)
            {
                int value = 0;
                for (int i = 0; i < 4; i++)
                {
                    value |= bytes[offset + i] << (i * 8);
                }
                return value;
            }
            // properties
            public float[] samples { get; internal set; }
            public int channelCount { get; internal set; }
            public int totalSampleCount { get; internal set; }
            public int sampleCount { get; internal set; }
            public int frequency { get; internal set; }

            public WAV(string filename) :
                this(GetBytes(filename))
            {
            }
            public WAV(byte[] wav) 
            {
                // Determine if mono or stereo
                channelCount = wav[22];     // Forget byte 23 as 99.999% of WAVs are 1 or 2 channels

                // Get sample rate 
                frequency = bytesToInt(wav, 24);

                // Get past all the other sub chunks to get to the data subchunk:
                int pos = 12;   // First subchunk ID from 12 to 16

                // Keep iterating until we find the data chunk (i.e. 64 61 74 61 ...... (i.e. 100 97 116 97 in decimal))
                while (!(wav[pos] == 100 && wav[pos + 1] == 97 && wav[pos + 2] == 116 && wav[pos + 3] == 97))
                {
                    pos += 4;
                    int chunkSize = wav[pos] + wav[pos + 1] * 256 + wav[pos + 2] * 65536 + wav[pos + 3] * 16777216;
                    pos += 4 + chunkSize + chunkSize % 2;   // a chunk of odd size is padded to an even one
                }
                int dataSize = bytesToInt(wav, pos + 4);
                pos += 8;

                // Pos is now positioned to start of actual sound data.
                totalSampleCount = Math.Min(dataSize, wav.Length - pos) / 2;    // 2 bytes per sample (16 bit sound mono)
                sampleCount = totalSampleCount;
                if (channelCount == 2) sampleCount /= 2; // 4 bytes per sample (16 bit stereo)

                samples = new float[totalSampleCount];

                int i = 0;
                while (i < totalSampleCount)
                {
                    samples[i] = bytesToFloat(wav[pos], wav[pos + 1]);
                    pos += 2;
                    i++;
                }
            }
            public override string ToString()
            {
                return string.Format("[WAV: LeftChannel={0}, RightChannel={1}, ChannelCount={2}, SampleCount={3}, Frequency={4}]", samples, samples, channelCount, totalSampleCount, frequency);
            }

            static byte[] GetBytes(string filename)
            {
#if UNITY_WSA && UNITY_EDITOR
                return UnityEngine.Windows.File.ReadAllBytes(filename);
#else
                return File.ReadAllBytes(filename);
#endif
            }
        }

		[System.Serializable]
		public class SerializableColor
		{
			public Color Color {
				get {
					Color newColor;
					ColorUtility.TryParseHtmlString("#" + colorcode, out newColor);
					return newColor;
				}
				set { colorcode = ColorUtility.ToHtmlStringRGBA(value); }
			}
			public string colorcode = string.Empty;
			
			public static implicit operator Color(SerializableColor instance)
			{
				return instance.Color;
			}
			
			public static implicit operator SerializableColor(Color color)
			{
				return new SerializableColor { Color = color };
			}
		}
		
		[System.Serializable]
		public class SerializableVector2
		{
			public float x, y;
			public Vector2 Convert {
				get { return new Vector2 (x, y); }
				set {
					x = value.x; 
					y = value.y;
				}
			}
			
			public static implicit operator Vector2(SerializableVector2 instance)
			{
				return instance.Convert;
			}
			
			public static implicit operator SerializableVector2(Vector2 vec2)
			{
				return new SerializableVector2 { Convert = vec2 };
			}
		}
		
		[System.Serializable]
		public class SerializableVector3
		{
			public static SerializableVector3 One {
				get { return Vector3.one; }
			}
			public float x, y, z;
			public Vector3 Convert {
				get { return new Vector3 (x, y, z); }
				set {
					x = value.x; 
					y = value.y; 
					z = value.z;
				}
			}
			
			public static implicit operator Vector3(SerializableVector3 instance)
			{
				return instance.Convert;
			}
			
			public static implicit operator SerializableVector3(Vector3 vec3)
			{
				return new SerializableVector3 { Convert = vec3 };
			}
		}
	}
}
