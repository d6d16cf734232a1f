/*
 * Checks that a FileSettingsSerializer subclass saves its public fields to a file and loads them
 * into a fresh instance. The fields cover a string, an int, a float, an enum, an array, a list, a
 * nested object and an array of nested objects. It also checks that loading fails once the file is
 * gone.
 */
using System.Collections.Generic;
using System.IO;
using CustomSerializer;
using Xunit;

namespace Tests
{
    public enum Mode { Off, Fast, Slow }
    public class Inner { public string Name; public int Level; }

    /// <summary>
    /// The path given to the base class is the file that both SaveSettings and LoadSettings use.
    /// </summary>
    public class SampleSettings : FileSettingsSerializer
    {
        public string Title = "";
        public int Port;
        public float Gain;
        public Mode Mode;
        public int[] Ports;
        public List<string> Names;
        public Inner Inner;
        public Inner[] Inners;

        public SampleSettings(string path) : base(path) { }
    }

    public class FileSettingsSerializerTests
    {
        [Fact]
        public void SavedSettingsLoadBack()
        {
            // GetTempFileName creates an empty file, which the save then replaces with the
            // settings.
            string path = Path.GetTempFileName();
            var saved = new SampleSettings(path)
            {
                Title = "gateway one", Port = 48222, Gain = 1.5f, Mode = Mode.Slow,
                Ports = new[] { 4000, 4001, 4002 },
                Names = new List<string> { "a", "b" },
                Inner = new Inner { Name = "in", Level = 3 },
                Inners = new[] { new Inner { Name = "x", Level = 1 }, new Inner { Name = "y", Level = 2 } },
            };
            saved.SaveSettings();

            // A new instance on the same path starts from defaults, so every value checked below
            // must come from the file.
            var loaded = new SampleSettings(path);
            Assert.True(loaded.LoadSettings());
            Assert.Equal("gateway one", loaded.Title);
            Assert.Equal(48222, loaded.Port);
            Assert.Equal(1.5f, loaded.Gain);
            Assert.Equal(Mode.Slow, loaded.Mode);
            Assert.Equal(new[] { 4000, 4001, 4002 }, loaded.Ports);
            Assert.Equal(new[] { "a", "b" }, loaded.Names);
            Assert.Equal("in", loaded.Inner.Name);
            Assert.Equal(3, loaded.Inner.Level);
            Assert.Equal("y", loaded.Inners[1].Name);
            Assert.Equal(2, loaded.Inners[1].Level);
            File.Delete(path);

            // With the file deleted, LoadSettings returns false rather than throwing.
            Assert.False(new SampleSettings(path).LoadSettings());
        }
    }
}
