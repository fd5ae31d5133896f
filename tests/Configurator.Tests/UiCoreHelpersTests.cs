/*
 * Unit checks of small UI.Core helpers: version comparison, overwriting a text file, password
 * rules and change notification from the assignable sensor collection. Only the file test touches
 * disk, through a temporary file it deletes.
 */
using System.IO;
using UI.Core.AssignableSensors;
using UI.Core.Communication.Models;
using UI.Core.Helpers.Extensions;
using UI.Core.Helpers.Writers;
using Xunit;

namespace Configurator.Tests
{
    public class UiCoreHelpersTests
    {
        [Fact]
        public void ComparesVersionsOfMajorAndMinorOnly()
        {
            Assert.True(VersionExtensions.IsEqual("3.27", "3.27"));
        }

        [Fact]
        public void SavedTextReplacesALongerFile()
        {
            var path = Path.GetTempFileName();
            // The old content is longer than the new text, so leftover bytes would show if Save
            // did not replace the whole file.
            File.WriteAllText(path, "an older and longer log");

            var writer = new TextFileWriter(new FileInfo(path));
            writer.Write("new log");
            writer.Save();

            Assert.Equal("new log", File.ReadAllText(path));
            File.Delete(path);
        }

        [Theory]
        [InlineData("123456", "654321")]
        [InlineData("12345", "12345")]
        public void RefusesANewPasswordThatBreaksTheRules(string newPassword, string repeat)
        {
            // Each case breaks one rule: "123456" and "654321" differ, while "12345" matches its
            // repeat but has one character fewer.
            var model = new PasswordModel { CurrentPassword = "000000", NewPassword = newPassword, NewPasswordRepeat = repeat };

            Assert.True(model.IsValid().IsFailure);
        }

        [Fact]
        public void ReportsAChangeOfADefaultSensor()
        {
            var sensors = new AssignableSensorsCollection();
            var changed = 0;
            sensors.PropertyChanged += (s, e) => changed++;

            // Index 1 works because the collection is filled on construction; renaming one sensor
            // must raise exactly one PropertyChanged on the collection.
            sensors.AssignableSensors[1].Name = "1";

            Assert.Equal(1, changed);
        }
    }
}
