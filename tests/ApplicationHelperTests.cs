/*
 * Checks three ApplicationHelper features: the administrator check, drop-down width adjustment for
 * combo boxes, and key/value storage in the running program's config file. The class belongs to
 * the WinForms collection, so xUnit does not run it in parallel with the other classes in that
 * collection.
 */
using System;
using System.Configuration;
using System.Windows.Forms;
using HelperDLL;
using Xunit;

namespace HelperDLL.Tests
{
    [Collection("WinForms")]
    public class ApplicationHelperTests
    {
        [Fact]
        public void IsRunningAsAdministratorAnswersForTheCurrentUser()
        {
            // The expected result ties administrator status to the user name being root, so the
            // outcome depends on the account that runs the tests.
            Assert.Equal(Environment.UserName == "root", ApplicationHelper.IsRunningAsAdministrator());
        }

        [Fact]
        public void AdjustComboBoxDropDownListWidthWidensToTheLongestItem()
        {
            // Eighty wide letters are certain to measure well over 40 pixels.
            string longItem = new string('W', 80);
            var helper = new ApplicationHelper();

            using (var combo = new ComboBox { Width = 40, DropDownWidth = 40 })
            using (var strip = new ToolStripComboBox())
            using (var shortCombo = new ComboBox { Width = 200, DropDownWidth = 200 })
            using (var text = new TextBox { Width = 40 })
            {
                combo.Items.AddRange(new object[] { "a", longItem });
                helper.AdjustComboBoxDropDownListWidth(combo);
                Assert.True(combo.DropDownWidth > 40);

                // The hosted ComboBox starts at the same narrow width as in the first case.
                strip.ComboBox.Width = 40;
                strip.ComboBox.DropDownWidth = 40;
                strip.Items.Add(longItem);
                helper.AdjustComboBoxDropDownListWidth(strip);
                Assert.True(strip.DropDownWidth > 40);

                shortCombo.Items.Add("a");
                // The width is never reduced: a short item leaves a 200-pixel drop-down at 200.
                helper.AdjustComboBoxDropDownListWidth(shortCombo);
                Assert.Equal(200, shortCombo.DropDownWidth);

                // Controls that are not combo boxes, and null, are ignored without throwing, and
                // the text box keeps its width.
                helper.AdjustComboBoxDropDownListWidth(text);
                helper.AdjustComboBoxDropDownListWidth(null);
                Assert.Equal(40, text.Width);
            }
        }

        [Fact]
        public void KeyValuesAreReadAndWrittenInTheProgramsConfig()
        {
            // Writes persist in the config file, so a fresh GUID key avoids clashing with values
            // left there by earlier runs.
            string key = "key" + Guid.NewGuid().ToString("N");
            ApplicationHelper.Write_keyValue(key, "波特率9600");
            Assert.Equal("波特率9600", ApplicationHelper.Read_keyValue(key));
            // Writing to an existing key overwrites its value.
            ApplicationHelper.Write_keyValue(key, "19200");
            Assert.Equal("19200", ApplicationHelper.Read_keyValue(key));

            string missing = "missing" + Guid.NewGuid().ToString("N");
            // Reading a missing key returns "0" and also stores the key with "0", as the direct
            // read of the exe config shows.
            Assert.Equal("0", ApplicationHelper.Read_keyValue(missing));
            Configuration config = ConfigurationManager.OpenExeConfiguration(Application.ExecutablePath);
            Assert.Equal("0", config.AppSettings.Settings[missing].Value);
        }
    }
}
