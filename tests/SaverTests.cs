using System;
using System.IO;
using System.Text;
using quarefen.saver;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Serializable]
    public class SaveSample
    {
        public string title;
        public int score;
    }

    public class SaverTests : EngineTest
    {
        static (bool, SaveSample) Load(Saver<SaveSample> saver, string name = null)
        {
            (bool, SaveSample) result = (false, null);
            if (name == null) saver.Load(null, (ok, s) => result = (ok, s));
            else saver.Load(null, name, (ok, s) => result = (ok, s));
            return result;
        }

        static bool Save(Saver<SaveSample> saver, SaveSample sample, string name = null)
        {
            bool saved = false;
            if (name == null) saver.Save(null, sample, ok => saved = ok);
            else saver.Save(null, name, sample, ok => saved = ok);
            return saved;
        }

        [Theory]
        [InlineData(typeof(JsonFileSaver<SaveSample>))]
        [InlineData(typeof(BinaryFileSaver<SaveSample>))]
        [InlineData(typeof(BinaryJsonFileSaver<SaveSample>))]
        [InlineData(typeof(EncryptedJsonFileSaver<SaveSample>))]
        public void Every_saver_saves_loads_and_deletes(Type saverType)
        {
            var saver = (Saver<SaveSample>)Activator.CreateInstance(saverType);
            Assert.True(Save(saver, new SaveSample { title = "first", score = 1 }));
            Assert.True(Save(saver, new SaveSample { title = "second", score = 2 }));

            var (ok, loaded) = Load(saver);
            Assert.True(ok);
            Assert.Equal(("second", 2), (loaded.title, loaded.score));

            string file = Path.Combine(dataPath, typeof(SaveSample).FullName + ".ff");
            File.WriteAllText(file, "broken");
            (ok, loaded) = Load(saver);
            Assert.True(ok);
            Assert.Equal("first", loaded.title);

            saver.Delete(null, () => { });
            Assert.False(File.Exists(file));
            Assert.False(Load(saver).Item1);
        }

        [Fact]
        public void Named_and_numbered_saves_are_separate_files()
        {
            var saver = new JsonFileSaver<SaveSample>();
            Assert.True(Save(saver, new SaveSample { title = "named" }, "slot"));
            bool numbered = false;
            saver.Save(null, 7, new SaveSample { title = "seven" }, ok => numbered = ok);
            Assert.True(numbered);
            Assert.Equal("named", Load(saver, "slot").Item2.title);
            SaveSample seven = null;
            saver.Load(null, 7, (ok, s) => seven = s);
            Assert.Equal("seven", seven.title);
            Assert.False(Load(saver).Item1);
        }

        [Fact]
        public void The_encrypted_file_does_not_hold_the_json()
        {
            var saver = new EncryptedJsonFileSaver<SaveSample>();
            Assert.True(Save(saver, new SaveSample { title = "secret-title", score = 42 }));
            byte[] bytes = File.ReadAllBytes(Path.Combine(dataPath, typeof(SaveSample).FullName + ".ff"));
            Assert.DoesNotContain("secret-title", Encoding.UTF8.GetString(bytes));
            Assert.True(File.Exists(Path.Combine(dataPath, "fluffyfall.crkey")));
            Assert.Equal(42, Load(saver).Item2.score);
        }
    }
}
