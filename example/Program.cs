/*
 * Runs the library end to end inside a temporary folder. It creates a password-protected SQLite
 * table and prints its rows. It then loads a packed word table into a six-column multi-segment
 * grid, explains each row and packs the grid back. Last, it round-trips a text file through FileDB
 * encryption. MultiControl's command and register lists are static and are filled before any grid
 * work, because the grid's command names and value ranges come from them. The folder is deleted at
 * the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using HelperDLL;

// HelperDLL 的示例：加密数据库、多段程序编辑表格、文件加密
class Program
{
    static void Main()
    {
        // A GUID in the folder name keeps separate runs from sharing files.
        string dir = Path.Combine(Path.GetTempPath(), "helperdll-example-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);

        // 1. 加密数据库
        var db = new SQliteHelper(Path.Combine(dir, "params.db"), "pw-123");
        // Rows go in and come back as string arrays, one string per column in table order.
        db.Table_Add("motor", new[] { "name", "current" });
        db.Table_Row_Add("motor", new[] { "X轴", "1.5" });
        db.Table_Row_Add("motor", new[] { "Y轴", "2.0" });
        foreach (string[] row in db.Query_Table_Data("motor"))
            Console.WriteLine("db row: " + string.Join(", ", row));
        // The connection is closed before the raw file is read below and before the folder is
        // deleted.
        db.CloseConnection();
        // Reads the raw file as text to look for the plain SQLite header. With a password set the
        // file is stored encrypted, so this is expected to print False.
        Console.WriteLine("encrypted db file starts with \"SQLite format 3\": " + File.ReadAllText(Path.Combine(dir, "params.db")).StartsWith("SQLite format 3"));

        // 2. 多段程序：调用方提供指令表、寄存器表和六列表格
        string[][] cmds = { new[] { "1", "绝对位置", "Absolute run" }, new[] { "2", "定速运行", "Velocity run" },
                            new[] { "5", "跳转", "JC" }, new[] { "8", "读写参数", "SAP" },
                            new[] { "6", "减速停止", "Stop" }, new[] { "7", "段落结束", "Program end" } };
        foreach (string[] c in cmds)
            MultiControl.CmdList.Add(new StructHelper.CmdTable { code = ushort.Parse(c[0]), cmdstring = c[1], cmdstring_en = c[2] });
        // Each register entry gives the allowed range for values written to that register;
        // InverseAnalysis reports a value outside it.
        MultiControl.MBList.Add(new StructHelper.MBTable { addr = 0x0139, Min = -100000, Max = 100000 });
        MultiControl.MBList.Add(new StructHelper.MBTable { addr = 0x0133, Min = -3000, Max = 3000 });

        // Turning off the placeholder new row keeps the grid to real data rows only.
        var grid = new DataGridView { AllowUserToAddRows = false };
        foreach (string name in new[] { "No.", "Command", "Value 1", "Value 2", "Function", "Spare" })
            grid.Columns.Add(name, name);
        // languages = 1 makes the grid show the English command names; 0 shows the Chinese ones.
        var mc = new MultiControl { languages = 1 };
        ushort[] device = new ushort[512];
        // The table is 512 words, with commands at the start and zeros after. Each command code is
        // followed by its operand words: 1, 1000, 0 is Absolute run with a two-word value read low
        // word first, giving 1000.
        new ushort[] { 1, 1000, 0, 2, 600, 5, 0x0201, 8, 0x4001, 42, 0, 6, 7 }.CopyTo(device, 0);
        mc.LoadMCData(device, grid);

        // The result is a two-item list holding the packed 512-word array and the count of words
        // used.
        List<object> saved = mc.InverseAnalysis(grid);
        ushort[] words = (ushort[])saved[0];
        int length = (int)saved[1];
        Console.WriteLine("saved words (" + length + "): " + string.Join(",", words.Take(length)));
        // Walks the rows until the first one with no command, which is the end of the loaded
        // program.
        for (int i = 0; i < grid.Rows.Count && grid.Rows[i].Cells[1].Value != null; i++)
        {
            // Fills the Function column with a readable explanation of the row's command and
            // values.
            mc.FunctionalExplanation(grid.Rows[i]);
            DataGridViewCellCollection c = grid.Rows[i].Cells;
            Console.WriteLine(string.Format("row {0}: [{1}] {2} | {3} | {4} | {5}", i, c[0].Value, c[1].Value, c[2].Value, c[3].Value, c[4].Value));
        }

        // 3. 文件加密与解密
        string plain = Path.Combine(dir, "plain.txt");
        File.WriteAllText(plain, "stepper drive settings");
        // Both calls use the static FileDB.DBFilePassword, which stays at its default here.
        FileDB.EncryptFile(plain, plain + ".enc");
        FileDB.DecryptFile(plain + ".enc", plain + ".dec");
        Console.WriteLine("encrypted bytes: " + new FileInfo(plain + ".enc").Length + ", decrypted: " + File.ReadAllText(plain + ".dec"));
        Directory.Delete(dir, true);
    }
}
