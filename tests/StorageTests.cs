/*
 * These tests check persistent storage values and files against this test's data path. The
 * constructor fills a "server" folder, and UnityWebRequest redirects the Files address onto that
 * folder, so downloads read local files. Restart resets the engine but keeps the folder, which
 * stands for a relaunch with the disk kept. Await starts a coroutine on a fresh ScriptProbe and
 * runs 0.2 s of frames, enough for the file routines to finish.
 */
using System.Collections;
using System.IO;
using FenleZo;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Tests
{
    /// <summary>A bare script: runs coroutines and stands for any component.</summary>
    public class ScriptProbe : MonoBehaviour
    {
    }

    public class StorageTests : SceneTest
    {
        private const string Files = "https://files.example/";

        private string Server => Path.Combine(DataPath, "server");

        public StorageTests()
        {
            Directory.CreateDirectory(Server);
            File.WriteAllText(Path.Combine(Server, "song.txt"), "la la");
            // Requests to the Files address are served from Server, so "song.txt" answers with "la
            // la".
            UnityWebRequest.Redirect(Files, Server);
        }

        [Fact]
        public void ValuesAreStoredAtOnceAndThereAfterARestart()
        {
            // Each assignment is stored at once, with no publish step.
            new StorageValueInt("coins").value = 7;
            new StorageValueString("name").value = "Ann";
            new StorageValueBool("done").value = true;

            // New instances with the same keys read the stored values back after the reset.
            Restart();

            Assert.Equal(7, new StorageValueInt("coins").value);
            Assert.Equal("Ann", new StorageValueString("name").value);
            Assert.True(new StorageValueBool("done").value);
            // Keys never stored give 0, "" and false.
            Assert.Equal((0, "", false), (new StorageValueInt("x").value, new StorageValueString("x").value, new StorageValueBool("x").value));
        }

        [Theory]
        [InlineData("int", 1, 5)]
        [InlineData("string", "a", "b")]
        [InlineData("bool", true, false)]
        public void TempValueWaitsForPublishAndResetReloads(string kind, object stored, object staged)
        {
            // dynamic lets one body run over the int, string and bool kinds.
            dynamic value = Make(kind);
            value.value = (dynamic)stored;
            // Staging a temp value changes neither this instance's value nor a fresh instance's.
            value.temp_value = (dynamic)staged;
            Assert.Equal(stored, (object)value.value);
            Assert.Equal(stored, (object)Make(kind).value);

            // Publish stores the staged value, and a new instance after a restart reads it.
            value.Publish();
            Restart();
            dynamic again = Make(kind);
            Assert.Equal(staged, (object)again.value);

            again.temp_value = (dynamic)stored;
            // Reset discards the staged value and reloads the stored one, which is now the value
            // published before.
            again.Reset();
            Assert.Equal(staged, (object)again.temp_value);
        }

        [Fact]
        public void TextFileReadsItsLocalCopyWrittenBySetFromString()
        {
            var file = new StorageFileText("saves", "note.txt");
            // The text is written to the local file, but value stays null until GetContent reads
            // it.
            file.SetFromString("hello");
            Assert.Null(file.value);

            Await(file.GetContent());
            Assert.True(file.is_content_ready);
            Assert.Equal("hello", file.value);

            // A second write again leaves value unchanged until the next read.
            file.SetFromString("again");
            Assert.Equal("hello", file.value);
            Await(file.GetContent());
            Assert.Equal("again", file.value);

            file.RemoveContent();
            Assert.False(File.Exists(file.local_file_path));
            // Removing a file that is already gone must not throw.
            file.RemoveContent();
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        public void GetContentGivesNothingWithoutALocalCopy(string content)
        {
            var file = new StorageFileText("saves", "note.txt");
            // Null leaves no local file; "" writes an empty one.
            if (content != null) file.SetFromString(content);

            Await(file.GetContent());

            // In both cases nothing counts as content: not ready and value null.
            Assert.False(file.is_content_ready);
            Assert.Null(file.value);
        }

        [Fact]
        public void GetContentFromAUrlStoresTheDownloadThenCallsBack()
        {
            var file = new StorageFileText("cache", "song.txt");
            string storedAtCallback = null;

            // The callback reads the local file, so "la la" at that moment shows the download was
            // stored before the call.
            Await(file.GetContent(Files + "song.txt", () => storedAtCallback = file.is_content_ready ? File.ReadAllText(file.local_file_path) : null));

            Assert.Equal("la la", storedAtCallback);
            Assert.Equal("la la", file.value);
        }

        [Theory]
        [InlineData("", false)]
        [InlineData(Files + "missing.txt", true)]
        public void AnEmptyUrlOrAFailedDownloadKeepsTheLocalCopy(string url, bool callsBack)
        {
            var file = new StorageFileText("cache", "song.txt");
            file.SetFromString("old");
            bool called = false;

            // An empty address gives no callback; a failed download calls back; neither makes the
            // file ready.
            Await(file.GetContent(url, () => called = true));

            Assert.Equal((callsBack, false), (called, file.is_content_ready));
            // The earlier local copy "old" survives both cases.
            Assert.Equal("old", File.ReadAllText(file.local_file_path));
        }

        [Fact]
        public void SetFromRequestStoresTheAnswer()
        {
            UnityWebRequest request = UnityWebRequest.Get(Files + "song.txt");
            request.SendWebRequest();
            // 0.1 s of frames lets the redirected request finish before its answer is handed over.
            Host.Run(0.1f);
            var file = new StorageFileText("cache", "copy.txt");

            file.SetFromRequest(request);

            Assert.True(file.is_content_ready);
            Assert.Equal("la la", File.ReadAllText(file.local_file_path));
            Assert.Equal("la la", file.value);
        }

        [Theory]
        [InlineData("video")]
        [InlineData("bundle")]
        public void VideoAndBundleFilesStoreAndRemove(string kind)
        {
            File.WriteAllBytes(Path.Combine(Server, "clip.bin"), new byte[] { 1, 2, 3 });
            // The video file takes its address at GetContent, while the bundle file takes it in
            // its constructor and gets null there.
            StorageFile file = kind == "video" ? new StorageFileVideo("media", "clip.bin") : new StorageFileAssetBundle("media", "clip.bin", Files + "clip.bin");

            Await(file.GetContent(kind == "video" ? Files + "clip.bin" : null));
            // Both store the downloaded bytes unchanged in their local file.
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(file.local_file_path));

            file.RemoveContent();
            Assert.False(file.is_local_file_exists);
        }

        [Theory]
        [InlineData(true, 120, 80)]
        [InlineData(false, 1, 1)]
        public void ImageFileLoadsATextureOfTheImagesSize(bool stored, int width, int height)
        {
            var file = new StorageFileImage("promo", "banner.png");
            // A 120 by 80 PNG is written only in the stored case.
            if (stored) File.WriteAllBytes(file.local_file_path, PromoTests.Png(120, 80));

            Await(file.LoadTexture());

            // With no file the texture is 1 by 1.
            Assert.Equal((width, height), (file.value.width, file.value.height));
        }

        [Fact]
        public void AudioFileLoadsAClipAndKeepsItWhenALaterLoadFails()
        {
            var file = new StorageFileAudio("audio", "voice.wav");
            File.WriteAllBytes(file.local_file_path, new byte[] { 1, 2, 3 });
            // The three stored bytes load as a clip.
            Await(file.LoadAudio());
            AudioClip clip = file.value;
            Assert.NotNull(clip);

            file.RemoveContent();
            // With the file removed the load fails and the clip from before stays.
            Await(file.LoadAudio());
            Assert.Same(clip, file.value);
        }

        /// <summary>
        /// The cast gives the conditional a common type.
        /// </summary>
        private static dynamic Make(string kind) => kind == "int" ? new StorageValueInt("k") : kind == "string" ? new StorageValueString("k") : (StorageValue)new StorageValueBool("k");

        private void Restart()
        {
            // Resets the engine without deleting the data folder, then points the persistent path
            // at it again.
            Host.Reset();
            Application.persistentDataPath = DataPath;
        }

        private static void Await(IEnumerator routine)
        {
            // A new ScriptProbe runs the routine during 0.2 s of frames.
            new GameObject("Runner").AddComponent<ScriptProbe>().StartCoroutine(routine);
            Host.Run(0.2f);
        }
    }
}
