/*
 * Tests for bundle files, the downloader, WAV decoding, colour codes, texture frame lookup, music
 * fades and the countdown. Files live in a fresh folder from TempFolder that each test deletes at
 * its end, and the downloader is served by an HttpListener on a loopback port inside the test.
 * Tests that need frames call Engine.Reset first, then drive time with Engine.Frames or
 * Engine.Step. StartZalrarixClock fixes the frame rate, so frame counts in the audio and countdown
 * tests read as fractions of a second.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lorvora.Assets;
using TALLELOR;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class AudioAndFilesTests
    {
        /// <summary>
        /// Filled by JsonFromBytes from settings.json, so its public field names match the JSON
        /// keys "title" and "count".
        /// </summary>
        [Serializable]
        public class Settings
        {
            public string title;
            public int count;
        }

        static string TempFolder()
        {
            // The GUID makes each call's folder unique, so tests running side by side never share
            // files; callers remove it with Directory.Delete(root, true).
            string path = Path.Combine(Path.GetTempPath(), "audio-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        // The first 24 bytes of a PNG: signature, IHDR length and type, width, height.
        static byte[] PngHeader(int width, int height)
        {
            var bytes = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 0, 0, 0, 0, 0, 8, 6, 0, 0, 0 };
            // The IHDR width and height fields are big-endian, and only their low two bytes are
            // set, so sizes up to 65535 fit. For example, 300 gives byte 18 = 300 >> 8 = 1 and
            // byte 19 = (byte)300 = 44.
            bytes[18] = (byte)(width >> 8); bytes[19] = (byte)width;
            bytes[22] = (byte)(height >> 8); bytes[23] = (byte)height;
            return bytes;
        }

        static void StartZalrarixClock()
        {
            Engine.Reset();
            // At 60 frames a second, 30 frames is half a second and 60 is one; the frame counts
            // below are chosen against this rate.
            Application.targetFrameRate = 60;
            // Creates the singletons before the code under test asks for them.
            Zalrarix.Time.Instance();
            Zalrarix.PreScriptExecution.Instance();
        }

        [Fact]
        public void Bundle_CreatedFromFiles_IsReadBackAndExtractedByteForByte()
        {
            string root = TempFolder();
            string input = Path.Combine(root, "Pack");
            Directory.CreateDirectory(Path.Combine(input, "sub"));
            byte[] png = PngHeader(300, 200);
            byte[] json = Encoding.UTF8.GetBytes("{\"title\":\"EP20X\",\"count\":3}");
            File.WriteAllBytes(Path.Combine(input, "sub", "pic.png"), png);
            File.WriteAllBytes(Path.Combine(input, "settings.json"), json);
            string bundleName = "bundle-" + Guid.NewGuid().ToString("N") + ".bin";
            // The bundle goes where Zalrarix.Filef.GetDataUrl puts data files, because
            // GetBundleAsset below is given only the bundle's name.
            string bundleFile = Zalrarix.Filef.GetDataUrl(bundleName, false);
            try
            {
                // Asset names keep the input folder's own name as their first step. GetAssets
                // lists them with backslashes, while GetAsset and GetBundleAsset accept forward
                // slashes, as the next asserts show.
                Bundle.Create(input, bundleFile);

                var reader = new Bundle.Reader(bundleFile);
                Assert.Equal(2, reader.assetCount);
                Assert.Contains("Pack\\sub\\pic.png", reader.GetAssets());
                Assert.Equal(png, reader.GetAsset("Pack/sub/pic.png"));

                Texture2D texture = TALLELOR.Filef.TextureFromBytes(TALLELOR.Filef.GetBundleAsset(bundleName, "Pack/sub/pic.png"));
                // The bytes hold only a header and no image data, so the test checks just the size
                // read from the IHDR fields.
                Assert.Equal(300, texture.width);
                Assert.Equal(200, texture.height);
                Settings settings = TALLELOR.Filef.JsonFromBytes<Settings>(TALLELOR.Filef.GetBundleAsset(bundleName, "Pack/settings.json"));
                Assert.Equal("EP20X", settings.title);
                Assert.Equal(3, settings.count);
                // Reading through GetBundleAsset leaves the bundle loaded. The finally block
                // unloads it so a later test never finds it already in memory.
                Assert.True(TALLELOR.Filef.IsBundleLoaded(bundleName));

                // The path ends with a separator; Extract rebuilds the Pack/sub folders under it.
                string output = Path.Combine(root, "Out") + Path.DirectorySeparatorChar;
                Bundle.Extract(bundleFile, output);
                Assert.Equal(png, File.ReadAllBytes(Path.Combine(output, "Pack", "sub", "pic.png")));
                Assert.Equal(json, File.ReadAllBytes(Path.Combine(output, "Pack", "settings.json")));
            }
            finally
            {
                TALLELOR.Filef.RemoveBundleIfExists(bundleName);
                File.Delete(bundleFile);
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void Bundle_IsMadeAndReadWhileOthersReadItsFiles()
        {
            string root = TempFolder();
            string input = Path.Combine(root, "Pack");
            Directory.CreateDirectory(input);
            string picture = Path.Combine(input, "pic.png");
            File.WriteAllBytes(picture, PngHeader(4, 4));
            string bundleFile = Path.Combine(root, "pack.bin");

            // While another stream holds the picture open with FileShare.Read, Create still has to
            // read it; the held stream is there only to keep that lock.
            using (FileStream viewer = new FileStream(picture, FileMode.Open, FileAccess.Read, FileShare.Read))
                Bundle.Create(input, bundleFile);
            // Likewise, Bundle.Reader must open the finished bundle while another read-only stream
            // has it open.
            using (FileStream otherReader = new FileStream(bundleFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                Assert.Equal(PngHeader(4, 4), new Bundle.Reader(bundleFile).GetAsset("Pack/pic.png"));
            Directory.Delete(root, true);
        }

        [Fact]
        public void Downloader_GetsAndSavesAnAsset_AndReportsAMissingOne()
        {
            // Binding to port 0 lets the system pick a free port; it is released at once so the
            // HttpListener can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string server = "http://127.0.0.1:" + port + "/";
            // The asset is 5000 bytes in a repeating pattern, so a truncated or reordered body
            // fails the comparison.
            byte[] asset = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();
            string root = TempFolder();
            string saved = Path.Combine(root, "saved.bin");

            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(server);
                listener.Start();
                // The server loop runs on a pool thread. It ends when GetContext throws after
                // listener.Stop or Dispose. Only /asset.bin answers 200; any other path gets 404
                // with the body "missing".
                Task serving = Task.Run(() =>
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext context;
                        try { context = listener.GetContext(); } catch (HttpListenerException) { return; } catch (ObjectDisposedException) { return; }
                        bool found = context.Request.Url.AbsolutePath == "/asset.bin";
                        context.Response.StatusCode = found ? 200 : 404;
                        byte[] body = found ? asset : Encoding.UTF8.GetBytes("missing");
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });

                Engine.Reset();
                byte[] received = null;
                bool bSaved = false;
                string failure = null;
                // Three requests are queued. Each failure callback sets failure, which ends the
                // loop below, so the test relies on the get and the save finishing before gone.bin
                // fails.
                Downloader.GetAsset(server + "asset.bin", r => received = r.bytes, null, r => failure = "get: " + r.error);
                Downloader.SaveAsset(server + "asset.bin", saved, r => bSaved = true, null, r => failure = "save: " + r.error);
                Downloader.GetAsset(server + "gone.bin", r => failure = "got a missing asset", null, r => failure = r.error);
                // Frames at the pace of the real clock, as the downloader's time-out counts frame time.
                for (int i = 0; i < 900 && failure == null; i++)
                {
                    Engine.Step();
                    Thread.Sleep(16);
                }
                listener.Stop();

                Assert.Equal(asset, received);
                Assert.True(bSaved);
                Assert.Equal(asset, File.ReadAllBytes(saved));
                // A missing asset is reported with the response's status line as its error.
                Assert.Equal("HTTP/1.1 404 Not Found", failure);
                // After one more frame with an empty queue, the downloader's object is expected to
                // be gone from the scene.
                Engine.Step();
                Assert.Null(GameObject.Find("Lorvora.Assets.Downloader"));
            }
            Directory.Delete(root, true);
        }

        [Fact]
        public void Downloader_ReportsASaveThatCannotConnect_AndGoesOnWithTheQueue()
        {
            string root = TempFolder();
            string asset = Path.Combine(root, "asset.bin");
            File.WriteAllBytes(asset, new byte[] { 1, 2, 3 });
            Engine.Reset();
            string failure = null;
            byte[] received = null;

            // A file URI to a file that does not exist makes the save fail with a connection
            // error. The GetAsset queued after it must still run, which shows a failure does not
            // stop the queue.
            Downloader.SaveAsset(new Uri(Path.Combine(root, "gone.bin")).AbsoluteUri, Path.Combine(root, "saved.bin"), r => failure = "saved", null, r => failure = r.error);
            Downloader.GetAsset(new Uri(asset).AbsoluteUri, r => received = r.bytes, null, null);
            // File reads complete without real waiting, so ten frames are enough here.
            Engine.Frames(10);

            Assert.Equal("Cannot connect to destination host", failure);
            Assert.Equal(new byte[] { 1, 2, 3 }, received);
            Directory.Delete(root, true);
        }

        [Fact]
        public void BytesToAudioClip_ReadsTheSamplesOfAWav()
        {
            // Six interleaved values on two channels make three sample frames, as asserted for
            // clip.samples.
            short[] values = { 0, 16384, -16384, 32767, -32768, 1000 };
            var wav = new MemoryStream();
            var w = new BinaryWriter(wav);
            w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + values.Length * 4); w.Write(Encoding.ASCII.GetBytes("WAVE"));
            // The format chunk declares PCM (1), two channels, 8000 Hz, a byte rate of 8000 × 4,
            // block align 4 and 16 bits per value.
            w.Write(Encoding.ASCII.GetBytes("fmt ")); w.Write(16); w.Write((short)1); w.Write((short)2); w.Write(8000); w.Write(8000 * 4); w.Write((short)4); w.Write((short)16);
            // An empty LIST chunk sits before the data chunk, so the reader must skip chunks it
            // does not use.
            w.Write(Encoding.ASCII.GetBytes("LIST")); w.Write(4); w.Write(Encoding.ASCII.GetBytes("INFO"));
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(values.Length * 2);
            foreach (short v in values) w.Write(v);
            w.Flush();

            AudioClip clip = Lorvora.Filef.BytesToAudioClip("Beep", wav.ToArray());

            Assert.Equal("Beep", clip.name);
            Assert.Equal(2, clip.channels);
            Assert.Equal(8000, clip.frequency);
            Assert.Equal(3, clip.samples);
            var samples = new float[6];
            clip.GetData(samples, 0);
            // Each value is divided by 32768: 16384 gives 0.5, -32768 gives -1, and 32767 stays
            // just under 1.
            Assert.Equal(new[] { 0f, 0.5f, -0.5f, 32767 / 32768f, -1f, 1000 / 32768f }, samples);
        }

        [Fact]
        public void SerializableColor_KeepsItsColourThroughItsCode()
        {
            // Implicit conversions run in both directions. The code is RGBA in hex: 0.2 × 255 = 51
            // = 0x33 and 0.6 × 255 = 153 = 0x99.
            Lorvora.Filef.SerializableColor colour = new Color(1f, 0.2f, 0f, 0.6f);

            Assert.Equal("FF330099", colour.colorcode);
            Color back = colour;
            Assert.Equal(new Color(1f, 0.2f, 0f, 0.6f), back);
        }

        [Fact]
        public void AnimationClipTextureAnimator_PicksTheFrameOfANormalizedTime()
        {
            Engine.Reset();
            var animator = new AnimationClipTextureAnimator();
            animator.AddAnimation("Spin", new System.Collections.Generic.List<string> { "Frames/F0", "Frames/F1", "Frames/F2", "Frames/F3" });

            // With four frames, -0.5 lands on the first, 0.6 (2.4 of 4) on index 2, and 1 on the
            // last. An animation name that was never added gives null.
            Assert.Equal("F0", animator.GetTexture("Spin", -0.5f).name);
            Assert.Equal("F2", animator.GetTexture("Spin", 0.6f).name);
            Assert.Equal("F3", animator.GetTexture("Spin", 1f).name);
            Assert.Null(animator.GetTexture("Walk", 0.5f));
        }

        [Fact]
        public void Audio_FadesMusicInAndOutOverTheFrames_AndPlaysAnSfx()
        {
            StartZalrarixClock();
            AudioSource[] sources = Audio.Instance().GetComponents<AudioSource>();
            // Source 0 carries music; the later asserts read sources 1 and 3 as effect channels.
            AudioSource music = sources[0];

            Audio.FadeMusicIn("TALLELOR/Audio/Theme", 0.5f);
            // Fifteen frames are a quarter second, half of the 0.5 s fade, so the volume is
            // partway up; after 45 frames it equals Audio.musicVolume.
            Engine.Frames(15);
            Assert.True(Audio.IsMusicPlaying("TALLELOR/Audio/Theme"));
            Assert.Equal("Theme", music.clip.name);
            Assert.InRange(music.volume, 0.05f, 0.2f);
            Engine.Frames(30);
            Assert.Equal(Audio.musicVolume, music.volume);

            Audio.FadeMusicOut();
            Engine.Frames(15);
            // During a fade-out the source keeps playing; IsMusicPlaying turns false once the
            // volume reaches 0.
            Assert.True(music.isPlaying);
            Assert.InRange(music.volume, 0.05f, 0.2f);
            Engine.Frames(30);
            Assert.Equal(0f, music.volume);
            Assert.False(Audio.IsMusicPlaying());

            Audio.PreloadSFX("TALLELOR/Audio/Click", true);
            Audio.PlaySFX("TALLELOR/Audio/Click", 7);
            Assert.Equal("Click", sources[3].clip.name);
            Audio.UnloadSFX("TALLELOR/Audio/Click");
            // After UnloadSFX, playing that path on channel 0 leaves source 1 without a clip.
            Audio.PlaySFX("TALLELOR/Audio/Click", 0);
            Assert.Null(sources[1].clip);
        }

        [Fact]
        public void Audio_APreloadedTrackFadedIn_BecomesTheCurrentTrack()
        {
            StartZalrarixClock();
            AudioSource music = Audio.Instance().GetComponents<AudioSource>()[0];
            Audio.FadeMusicIn("TALLELOR/Audio/Theme", 0.5f);
            // Menu is preloaded while Theme is still fading in; fading Menu in afterwards must
            // swap the music source's clip.
            Audio.PreloadMusic("TALLELOR/Audio/Menu");
            Engine.Frames(45);

            Audio.FadeMusicIn("TALLELOR/Audio/Menu", 0.5f);
            Engine.Frames(90);

            Assert.Equal("Menu", music.clip.name);
            Assert.True(Audio.IsMusicPlaying("TALLELOR/Audio/Menu"));
            Assert.False(Audio.IsMusicPlaying("TALLELOR/Audio/Theme"));
        }

        [Fact]
        public void Audio_RaisesOnMusicLoop_EachTimeALoopingTrackWraps()
        {
            StartZalrarixClock();
            AudioSource music = Audio.Instance().GetComponents<AudioSource>()[0];
            // 44100 samples at 44100 Hz make a one-second clip. 150 frames at 60 a second are 2.5
            // s, so it wraps twice.
            music.clip = AudioClip.Create("Loop", 44100, 1, 44100, false);
            music.Play();
            int loops = 0;
            Audio.OnMusicLoop = () => loops++;
            try { Engine.Frames(150); }
            finally { Audio.OnMusicLoop = null; }

            Assert.Equal(2, loops);
        }

        [Fact]
        public void Countdown_ShowsThreeTwoOneGo_AndHidesItself()
        {
            StartZalrarixClock();
            Audio.Instance();
            Audio.PreloadSFX("Lorlelor/Audio/Game_Countdown", true);
            Audio.PreloadSFX("Lorlelor/Audio/Game_Start", true);
            AudioSource channel = Audio.Instance().GetComponents<AudioSource>()[1];
            Countdown countdown = Countdown.InstantiateNewInstance();
            countdown.strFFXGameStart = "Lorlelor/Audio/Game_Start";
            // A new countdown starts hidden until Play.
            Assert.False(countdown.gameObject.activeSelf);

            countdown.Play();
            string[] names = { "3", "2", "1", "Go" };
            for (int second = 0; second < 4; second++)
            {
                // Checks fall at 0.5, 1.5, 2.5 and 3.5 s, the middle of each shown second, so
                // frame timing at the edges does not matter.
                Engine.Frames(second == 0 ? 30 : 60);
                Assert.True(countdown.gameObject.activeSelf);
                string shown = names.Single(n => countdown.transform.Find(n).gameObject.activeSelf);
                Assert.Equal(names[second], shown);
                // Channel 1 plays the countdown sound for 3, 2 and 1, and the start sound for Go.
                Assert.Equal(second < 3 ? "Game_Countdown" : "Game_Start", channel.clip.name);
            }
            // 210 + 31 frames put the clock just past 4 s, when the countdown hides itself.
            Engine.Frames(31);
            Assert.False(countdown.gameObject.activeSelf);
        }
    }
}
