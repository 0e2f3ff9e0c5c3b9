/*
 * Drives MultiControl against a real DataGridView whose columns are segment number, command, two
 * values, function and a spare. Each instance clears and refills the static CmdList and MBList,
 * and the WinForms collection keeps the class from running in parallel with other classes in that
 * collection. The main round trip loads a packed word table with LoadMCData, explains each row
 * with FunctionalExplanation and packs the grid back with InverseAnalysis, expecting the original
 * words. Other tests cover grid setup, segment numbering and cell locking in MCdataUpdate,
 * validation messages and the register lookups.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using HelperDLL;
using Xunit;

namespace HelperDLL.Tests
{
    [Collection("WinForms")]
    public class MultiControlTests : IDisposable
    {
        private readonly DataGridView grid = new DataGridView { AllowUserToAddRows = false };

        public MultiControlTests()
        {
            string[][] cmds =
            {
                new[] { "1", "绝对位置", "Absolute run" }, new[] { "2", "定速运行", "Velocity run" },
                new[] { "3", "延时跳转", "Delay and jump" }, new[] { "4", "循环跳转", "Loop and jump" },
                new[] { "5", "跳转", "JC" }, new[] { "6", "减速停止", "Stop" }, new[] { "7", "段落结束", "Program end" },
                new[] { "8", "读写参数", "SAP" }, new[] { "9", "速度运行", "PV_T" }, new[] { "10", "回原点", "HM_T" },
                new[] { "11", "设置加速度", "Set acceleration" }
            };
            MultiControl.CmdList.Clear();
            foreach (string[] c in cmds)
                MultiControl.CmdList.Add(new StructHelper.CmdTable { code = ushort.Parse(c[0]), cmdstring = c[1], cmdstring_en = c[2] });
            MultiControl.MBList.Clear();
            MultiControl.MBList.Add(new StructHelper.MBTable { addr = 0x0139, Min = -100000, Max = 100000 });
            MultiControl.MBList.Add(new StructHelper.MBTable { addr = 0x0133, Min = -3000, Max = 3000 });
            MultiControl.MBList.Add(new StructHelper.MBTable { addr = 0x0131, Min = 0, Max = 30 });
            foreach (string name in new[] { "No.", "Command", "Value 1", "Value 2", "Function", "Spare" })
                grid.Columns.Add(name, name);
        }

        public void Dispose() { grid.Dispose(); }

        // 每个读取分支：两字、有符号单字、延时跳转、循环跳转、JC、段落结束、SAP 组、PV_T/HM_T 组、其它单字、停止
        private static readonly ushort[] Device =
        {
            1, 65534, 65535, 2, 65535, 3, 100, 773, 4, 2, 10, 5, 519, 7, 8, 16386, 7, 0,
            9, 0, 500, 10, 4101, 200, 11, 1000, 6, 0
        };

        /// <summary>
        /// Pads the words to the 512-word table size that LoadMCData reads and InverseAnalysis
        /// returns; unused words stay zero.
        /// </summary>
        private static ushort[] Table(ushort[] words)
        {
            ushort[] table = new ushort[512];
            words.CopyTo(table, 0);
            return table;
        }

        /// <summary>
        /// Reads the first five cells of a row as strings and keeps null for empty cells, so the
        /// asserts can tell an empty cell from an empty string.
        /// </summary>
        private string[] Row(int i)
        {
            return Enumerable.Range(0, 5).Select(c => grid.Rows[i].Cells[c].Value == null ? null : grid.Rows[i].Cells[c].Value.ToString()).ToArray();
        }

        /// <summary>
        /// Replaces all rows with one row per command text; a null entry leaves that row's command
        /// empty.
        /// </summary>
        private void SetCommands(params string[] commands)
        {
            grid.Rows.Clear();
            grid.Rows.Add(commands.Length);
            for (int i = 0; i < commands.Length; i++) grid.Rows[i].Cells[1].Value = commands[i];
        }

        [Fact]
        public void LoadMCSetsUpTheEditorGrid()
        {
            var mc = new MultiControl();
            // A fresh grid gets 64 rows with headers 0 to 63. Empty rows have their segment and
            // value cells locked, and their value cells are grayed.
            mc.LoadMC(grid);
            Assert.Equal(64, grid.Rows.Count);
            Assert.Equal("63", grid.Rows[63].HeaderCell.Value);
            Assert.True(grid.Rows[5].Cells[0].ReadOnly && grid.Rows[5].Cells[2].ReadOnly && grid.Rows[5].Cells[3].ReadOnly);
            Assert.Equal(Color.LightGray, grid.Rows[5].Cells[2].Style.BackColor);

            grid.Rows[0].Cells[1].Value = "Stop";
            // Calling LoadMC again keeps command text already in the grid.
            mc.LoadMC(grid);
            Assert.Equal("Stop", grid.Rows[0].Cells[1].Value);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void LoadMCDataFillsRowsThatSaveBackToTheSameWords(int languages)
        {
            var mc = new MultiControl { languages = languages };
            mc.LoadMCData(Table(Device), grid);

            // In language 0 the grid shows the Chinese name, which is looked up here from the
            // English one.
            Func<string, string> name = en => languages == 0 ? MultiControl.CmdList.Find(c => c.cmdstring_en == en).cmdstring : en;
            // The two words after code 1 form one signed value, low word first: 65534 and 65535
            // read back as -2. Code 2 takes a single signed word, so 65535 is -1.
            Assert.Equal(new[] { "0", name("Absolute run"), "-2", null, null }, Row(0));
            Assert.Equal(new[] { "0", name("Velocity run"), "-1", null, null }, Row(1));
            // The delay-and-jump word 773 is 3 * 256 + 5. The low byte 5 goes to Value 2 and the
            // high byte 3 to Function, and Value 2 stays editable.
            Assert.Equal(new[] { "0", name("Delay and jump"), "100", "5", "3" }, Row(2));
            Assert.False(grid.Rows[2].Cells[3].ReadOnly);
            Assert.Equal(new[] { "0", name("Loop and jump"), "2", "10", null }, Row(3));
            // The JC word 519 is 2 * 256 + 7, which splits into Value 1 = 2 and Value 2 = 7.
            Assert.Equal(new[] { "0", name("JC"), "2", "7", null }, Row(4));
            // Program end closes segment 0, and the next row starts segment 1.
            Assert.Equal(new[] { "0", name("Program end"), null, null, null }, Row(5));
            Assert.Equal(new[] { "1", name("SAP"), "16386", "7", null }, Row(6));
            Assert.Equal(new[] { "1", name("PV_T"), "0", "500", null }, Row(7));
            Assert.Equal(new[] { "1", name("HM_T"), "4101", "200", null }, Row(8));
            Assert.Equal(new[] { "1", name("Set acceleration"), "1000", null, null }, Row(9));
            Assert.Equal(new[] { "1", name("Stop"), null, null, null }, Row(10));
            // Loading stops after the last command, so row 11 stays empty.
            Assert.Null(grid.Rows[11].Cells[1].Value);

            // FunctionalExplanation leaves the delay-and-jump Function cell at its loaded 3, the
            // high byte of word 773, so packing can still rebuild that word.
            foreach (DataGridViewRow r in grid.Rows) mc.FunctionalExplanation(r);
            Assert.Equal("3", grid.Rows[2].Cells[4].Value);
            List<object> saved = mc.InverseAnalysis(grid);
            // The saved length equals the 28 words of Device, and the full 512-word arrays match.
            Assert.Equal(Device.Length, (int)saved[1]);
            Assert.Equal(Table(Device), (ushort[])saved[0]);
        }

        [Fact]
        public void MCdataUpdateNumbersSegmentsUntilTheFirstEmptyRow()
        {
            // Segment numbers start at 0 and step up after each Program end, so the third row is
            // 1. Numbering stops at the first row with no command: that row keeps null and later
            // rows get an empty string.
            SetCommands("Stop", "Program end", "Stop", null, "Stop");
            new MultiControl().MCdataUpdate(grid);
            Assert.Equal(new object[] { "0", "0", "1", null, "" }, Enumerable.Range(0, 5).Select(i => grid.Rows[i].Cells[0].Value));
        }

        [Fact]
        public void MCdataUpdateLocksValueCellsByCommandAndKeepsYellow()
        {
            // Delay and jump and SAP open both value cells, Absolute run opens only Value 1, and
            // Stop and empty rows open neither.
            SetCommands("Delay and jump", "SAP", "Absolute run", "Stop", null);
            grid.Rows[1].Cells[2].Style.BackColor = Color.Yellow;
            grid.Rows[1].Cells[3].Style.BackColor = Color.LightGray;
            // A value in a cell that becomes locked is cleared, as Value 2 of the Absolute run row
            // shows.
            grid.Rows[2].Cells[3].Value = "9";
            new MultiControl().MCdataUpdate(grid);

            Func<int, int, bool> open = (r, c) => !grid.Rows[r].Cells[c].ReadOnly;
            Assert.True(open(0, 2) && open(0, 3) && open(1, 2) && open(1, 3) && open(2, 2));
            Assert.False(open(2, 3) || open(3, 2) || open(3, 3) || open(4, 2) || open(4, 3));
            // An empty Value 2 in an open delay-and-jump row is filled with 0.
            Assert.Equal("0", grid.Rows[0].Cells[3].Value);
            Assert.Null(grid.Rows[2].Cells[3].Value);
            // Yellow marks an error and is kept on an opened cell. Any other color on an opened
            // cell, such as the LightGray set here, turns White, and locked cells turn LightGray.
            Assert.Equal(Color.Yellow, grid.Rows[1].Cells[2].Style.BackColor);
            Assert.Equal(Color.White, grid.Rows[1].Cells[3].Style.BackColor);
            Assert.Equal(Color.LightGray, grid.Rows[3].Cells[2].Style.BackColor);
        }

        /// <summary>
        /// Each case sets one row and checks the Function text. For SAP, 16386 and 16389 differ
        /// only in the selected ACC index, and 2 is accepted while 5 gives ERROR. PV_T 5000 lies
        /// outside the -3000 to 3000 range registered for 0x0133, and a JC target of 64 is
        /// rejected.
        /// </summary>
        [Theory]
        [InlineData("SAP", "16386", "7", "ACC[2] = 7")]
        [InlineData("SAP", "16389", "7", "ERROR")]
        [InlineData("COMP", "16386", "7", "ACC[2] AND 7")]
        [InlineData("COMP", "0", "7", "ERROR")]
        [InlineData("JC", "0", "5", "ZE, JC-L5 ◯")]
        [InlineData("JC", "18", "3", "EQ, JC-L3 ")]
        [InlineData("JC", "13", "5", "ERROR")]
        [InlineData("JC", "2", "64", "ERROR")]
        [InlineData("CALC", "1283", "2", "ACC[1] /= ACC[2]")]
        [InlineData("CALC", "9", "2", "ERROR")]
        [InlineData("PP_T", "0", "100", "ABS, 100, ◯")]
        [InlineData("PP_T", "3", "100", "ERROR")]
        [InlineData("PV_T", "0", "500", "VELO, 500")]
        [InlineData("PV_T", "0", "5000", "ERROR")]
        [InlineData("HM_T", "4101", "200", "HM = 5; VELO = 200")]
        [InlineData("HM_T", "3072", "200", "ERROR")]
        [InlineData("SETXY_T", "1", "3", "SP = ACC[3]")]
        [InlineData("SETXY_T", "1", "5", "ERROR")]
        [InlineData("WAIT_T", "0", "100", "DT = 100, ◯")]
        [InlineData("WAIT_T", "0", "-1", "ERROR")]
        [InlineData("SAP", "x", "7", "ERROR")]
        [InlineData("Stop", null, null, "STOP")]
        [InlineData("Program end", null, null, "Program end")]
        [InlineData("SAP", "1", null, "")]
        [InlineData(null, null, null, "")]
        public void FunctionalExplanationExplainsEachCommand(string cmd, string v1, string v2, string expected)
        {
            SetCommands(cmd);
            DataGridViewRow row = grid.Rows[0];
            row.Cells[2].Value = v1;
            row.Cells[3].Value = v2;
            new MultiControl().FunctionalExplanation(row);
            Assert.Equal(expected, row.Cells[4].Value);
            // Cases with an empty explanation, such as a missing Value 2 or no command, are not
            // checked for color.
            if (expected != "") Assert.Equal(expected == "ERROR" ? Color.Yellow : Color.White, row.Cells[4].Style.BackColor);
        }

        [Theory]
        [InlineData("abc")]
        [InlineData("200000")]
        public void InverseAnalysisSelectsTheBadRowAndShowsTheMessage(string value)
        {
            var mc = new MultiControl { languages = 1 };
            // Loads Stop, Absolute run with value 10, and Program end. Value 1 of the Absolute run
            // row is then replaced with text, or with 200000, which is beyond the 100000 limit of
            // register 0x0139.
            mc.LoadMCData(Table(new ushort[] { 6, 1, 10, 0, 7, 0 }), grid);
            grid.Rows[1].Cells[2].Value = value;

            int shown = 0;
            // InverseAnalysis shows a modal message box. This WinForms timer keeps firing while
            // that box pumps messages, so it can close every open form and count it, and the test
            // neither hangs nor misses the message.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    {
                        shown++;
                        f.Close();
                    }
                };
                timer.Start();
                Assert.Null(mc.InverseAnalysis(grid));
            }
            // Exactly one message is shown, and the bad row is selected rather than the first row.
            Assert.Equal(1, shown);
            Assert.True(grid.Rows[1].Selected);
            Assert.False(grid.Rows[0].Selected);
        }

        [Fact]
        public void CommandsGiveTheirRegisterAndItsRange()
        {
            // The lookup accepts both the English and the Chinese command name; a command with no
            // register gives 0.
            Assert.Equal(0x0139, MultiControl.GetMulitRelevantAddress("Absolute run"));
            Assert.Equal(0x0139, MultiControl.GetMulitRelevantAddress("绝对位置"));
            Assert.Equal(0x0133, MultiControl.GetMulitRelevantAddress("PV_T"));
            Assert.Equal(0, MultiControl.GetMulitRelevantAddress("Stop"));
            // GetAddressRange returns [Min, Max] for a registered address and null for an unknown
            // one.
            Assert.Equal(new long[] { -3000, 3000 }, new MultiControl().GetAddressRange(0x0133));
            Assert.Null(new MultiControl().GetAddressRange(0x0137));
        }
    }
}
