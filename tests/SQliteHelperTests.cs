/*
 * Exercises SQliteHelper against real database files in a temporary folder for each instance. It
 * covers opening by connection string or by path and password, password changes, table and column
 * changes, row and cell-text edits, queries, and how errors reach the caller. Every helper made
 * through Open is recorded so Dispose can close it before the folder is deleted. Encryption is
 * checked from outside: IsPlainFile looks for the plain SQLite header, and Tables reads the table
 * list through a separate connection. The shared fixture holds rows (1, "a,b,c", x), (2, b, x) and
 * (3, ab, y).
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using HelperDLL;
using Xunit;

namespace HelperDLL.Tests
{
    public class SQliteHelperTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "sqlite-" + Guid.NewGuid().ToString("N"));
        private readonly List<SQliteHelper> opened = new List<SQliteHelper>();

        public SQliteHelperTests() { Directory.CreateDirectory(dir); }

        public void Dispose()
        {
            foreach (SQliteHelper h in opened) h.CloseConnection();
            Directory.Delete(dir, true);
        }

        private string P(string name) { return Path.Combine(dir, name); }

        private SQliteHelper Open(string name, string password)
        {
            SQliteHelper h = new SQliteHelper(P(name), password);
            opened.Add(h);
            return h;
        }

        // 表 t(k, v, w)，三行
        private SQliteHelper OpenWithRows()
        {
            SQliteHelper db = Open("t.db", "");
            db.Table_Add("t", new[] { "k", "v", "w" });
            db.Table_Row_Add("t", new[] { "1", "a,b,c", "x" });
            db.Table_Row_Add("t", new[] { "2", "b", "x" });
            db.Table_Row_Add("t", new[] { "3", "ab", "y" });
            return db;
        }

        private static bool IsPlainFile(string path)
        {
            byte[] head = new byte[15];
            // Only the first 15 bytes are compared: a plain SQLite file begins with this ASCII
            // header, and the encrypted files in these tests do not.
            using (FileStream fs = File.OpenRead(path)) fs.Read(head, 0, head.Length);
            return System.Text.Encoding.ASCII.GetString(head) == "SQLite format 3";
        }

        private static List<string> Tables(string connectString)
        {
            // This connection is separate from the helper under test. The close in finally runs
            // even when the table query throws.
            SQliteHelper h = new SQliteHelper(connectString);
            try { return h.Query_Table_Name(); }
            finally { h.CloseConnection(); }
        }

        [Fact]
        public void OpensFromConnectionStringAndFromPathWithOrWithoutPassword()
        {
            // A bare connection string with no password gives an unencrypted connection that is
            // open at once.
            SQliteHelper byString = new SQliteHelper("Data Source=" + P("s.db"));
            opened.Add(byString);
            Assert.True(byString.connectionState);
            Assert.True(byString.Table_Add("s", new[] { "a" }));

            SQliteHelper encrypted = Open("e.db", "pw1");
            Assert.True(encrypted.Table_Add("e", new[] { "a" }));
            Assert.True(encrypted.Table_Row_Add("e", new[] { "1" }));
            Assert.False(IsPlainFile(P("e.db")));

            SQliteHelper plain = Open("p.db", "");
            Assert.True(plain.connectionState);
            // With a path and password, the helper builds its own connection string, and its
            // DataSource is the given path.
            Assert.Equal(P("p.db"), plain.dbConnectionstr.DataSource);
            Assert.True(plain.Table_Add("p", new[] { "a" }));
            Assert.True(plain.Table_Row_Add("p", new[] { "1" }));
            Assert.Equal(1, plain.Query_Table_Data_Num("p"));
            Assert.True(IsPlainFile(P("p.db")));
        }

        [Fact]
        public void EncryptedFileCannotBeReadWithAWrongOrNoPassword()
        {
            SQliteHelper db = Open("e.db", "pw1");
            db.Table_Add("e", new[] { "a" });
            db.CloseConnection();

            // Both a wrong password and no password fail.
            Assert.ThrowsAny<Exception>(() => Tables("Data Source=" + P("e.db") + ";Password=wrong"));
            Assert.ThrowsAny<Exception>(() => Tables("Data Source=" + P("e.db")));
            Assert.Equal(new[] { "e" }, Tables("Data Source=" + P("e.db") + ";Password=pw1"));
        }

        [Fact]
        public void ChangePasswordEncryptsOrRekeysSoOnlyTheNewPasswordOpens()
        {
            SQliteHelper plain = Open("p.db", "");
            plain.Table_Add("p", new[] { "a" });
            // On a plain file, ChangePassword encrypts it in place, and opening it without a
            // password then fails.
            Assert.True(plain.ChangePassword("pw1"));
            plain.CloseConnection();
            Assert.False(IsPlainFile(P("p.db")));
            Assert.ThrowsAny<Exception>(() => Tables("Data Source=" + P("p.db")));

            SQliteHelper db = Open("p.db", "pw1");
            // On an encrypted file, ChangePassword rekeys it, so only the new password opens it.
            Assert.True(db.ChangePassword("pw2"));
            db.CloseConnection();
            Assert.ThrowsAny<Exception>(() => Tables("Data Source=" + P("p.db") + ";Password=pw1"));
            Assert.Equal(new[] { "p" }, Tables("Data Source=" + P("p.db") + ";Password=pw2"));
        }

        [Fact]
        public void CancelSetPasswordRemovesTheEncryption()
        {
            SQliteHelper db = Open("e.db", "pw1");
            db.Table_Add("e", new[] { "a" });
            // Cancel_SetPassword decrypts the file and leaves the connection usable.
            Assert.True(db.Cancel_SetPassword());
            Assert.Equal(new[] { "e" }, db.Query_Table_Name());
            db.CloseConnection();

            Assert.True(IsPlainFile(P("e.db")));
            Assert.Equal(new[] { "e" }, Tables("Data Source=" + P("e.db")));
        }

        [Fact]
        public void SetPasswordIsFalseOnAnOpenConnectionAndCloseConnectionCloses()
        {
            SQliteHelper db = Open("e.db", "pw1");
            // SetPassword reports false on an already open connection, while ChangePassword, used
            // above, works there.
            Assert.False(db.SetPassword("pw2"));
            db.CloseConnection();
            // After CloseConnection, operations throw exactly System.Exception with a fixed
            // message.
            Exception ex = Assert.Throws<Exception>(() => db.Table_Add("x", new[] { "a" }));
            Assert.Equal("未实例化一个SQLiteConnection类", ex.Message);
        }

        [Fact]
        public void TablesAreAddedCopiedRenamedAndDropped()
        {
            SQliteHelper db = OpenWithRows();
            // true copies the rows as well; false copies only the column layout.
            Assert.True(db.Table_Copy("full", "t", true));
            Assert.True(db.Table_Copy("empty", "t", false));
            Assert.Equal(3, db.Query_Table_Data_Num("full"));
            Assert.Equal(0, db.Query_Table_Data_Num("empty"));
            Assert.Equal(new[] { "k", "v", "w" }, db.Query_Table_Columns("empty"));

            Assert.True(db.Table_Update_Name("empty", "renamed"));
            // Table names come back sorted by name, not in creation order.
            Assert.Equal(new[] { "full", "renamed", "t" }, db.Query_Table_Name());
            Assert.True(db.Table_Column_Add("renamed", "extra"));
            // New columns are appended after the existing ones.
            Assert.Equal(new[] { "k", "v", "w", "extra" }, db.Query_Table_Columns("renamed"));
            Assert.True(db.Table_Delect("renamed"));
            Assert.False(db.Exist_Whether_Not("renamed"));

            // 新连接上还没有改动过行时，改表名和加列也报告成功
            SQliteHelper fresh = Open("r.db", "");
            fresh.Table_Add("r", new[] { "a" });
            Assert.True(fresh.Table_Update_Name("r", "r2"));
            Assert.True(fresh.Table_Column_Add("r2", "b"));
            Assert.Equal(new[] { "a", "b" }, fresh.Query_Table_Columns("r2"));
        }

        [Fact]
        public void DeleteColumnsKeepsTheOtherColumnsAndTheirRows()
        {
            SQliteHelper db = Open("u.db", "");
            db.Table_Add("u", new[] { "a", "b", "c", "d" });
            db.Table_Row_Add("u", new[] { "1", "2", "3", "4" });
            db.Table_Row_Add("u", new[] { "5", "6", "7", "8" });

            // The other columns keep their values in order, and no table named temp_table is left
            // behind.
            Assert.True(db.Table_Delete_Columns("u", "b"));
            Assert.Equal(new[] { "a", "c", "d" }, db.Query_Table_Columns("u"));
            List<string[]> rows = db.Query_Table_Data("u");
            Assert.Equal(new[] { "1", "3", "4" }, rows[0]);
            Assert.Equal(new[] { "5", "7", "8" }, rows[1]);
            Assert.DoesNotContain("temp_table", db.Query_Table_Name());
        }

        [Fact]
        public void RowsAreAddedUpdatedDeletedAndCleared()
        {
            SQliteHelper db = OpenWithRows();
            // The row whose k matches the value at index 0, "2", is rewritten to 2, B, z.
            Assert.True(db.Table_Update_Row("t", new[] { 0 }, new[] { "2", "B", "z" }));
            Assert.Equal(new[] { "2", "B", "z" }, db.Query_Table_Data("t")[1]);
            // Deletes every row with w = x. After the update only the k = 1 row still has x, which
            // leaves k values 2 and 3.
            Assert.True(db.Table_Delete_Row("t", "w", "x"));
            Assert.Equal(new[] { "2", "3" }, db.Query_Table_Column_Data("t", "k", true));
            // TableDataDelete empties the table but keeps it.
            Assert.True(db.TableDataDelete("t"));
            Assert.Equal(0, db.Query_Table_Data_Num("t"));
            Assert.True(db.Exist_Whether_Not("t"));
        }

        [Fact]
        public void UpdateRowByColumnNamesFollowsConditionNumber()
        {
            SQliteHelper db = OpenWithRows();
            // condition_number 1：前两列为修改值，最后一列为条件
            Assert.True(db.Table_Update_Row("t", new[] { "v", "w", "k" }, new[] { "n1", "m1", "1" }, 1));
            Assert.Equal(new[] { "1", "n1", "m1" }, db.Query_Table_Data("t")[0]);
            // condition_number 2：最后两列同时作为条件
            Assert.True(db.Table_Update_Row("t", new[] { "v", "k", "w" }, new[] { "n2", "2", "x" }, 2));
            Assert.Equal(new[] { "2", "n2", "x" }, db.Query_Table_Data("t")[1]);
            // No row has both k = 3 and w = x, so nothing is updated and the call reports false.
            Assert.False(db.Table_Update_Row("t", new[] { "v", "k", "w" }, new[] { "n3", "3", "x" }, 2));
            // An unknown column also gives false instead of an exception.
            Assert.False(db.Table_Update_Row("t", new[] { "nosuch", "k" }, new[] { "n", "1" }, 1));
            // The failed updates left row 3 unchanged.
            Assert.Equal("ab", db.Query_Row_Column_Value("t", "k", "3", "v")[0]);
        }

        [Fact]
        public void ImportDataToSQLiteInsertsOrReplacesByKey()
        {
            // The table is created directly on its own connection, with id as the primary key,
            // which lets the import replace rows by key.
            using (SQLiteConnection c = new SQLiteConnection("Data Source=" + P("k.db")))
            {
                c.Open();
                using (SQLiteCommand cmd = new SQLiteCommand("create table k(id text primary key, v text)", c)) cmd.ExecuteNonQuery();
            }
            SQliteHelper db = Open("k.db", "");
            db.Table_Row_Add("k", new[] { "1", "old" });
            DataTable table = new DataTable();
            table.Columns.Add("id");
            table.Columns.Add("v");
            table.Rows.Add("1", "new");
            table.Rows.Add("2", "added");
            db.ImportDataToSQLite(table, "k");
            Assert.Equal(new[] { "new" }, db.Query_Row_Column_Value("k", "id", "1", "v"));
            Assert.Equal(new[] { "added" }, db.Query_Row_Column_Value("k", "id", "2", "v"));
            // The count is two, not three, because the row with id 1 was replaced rather than
            // duplicated.
            Assert.Equal(2, db.Query_Table_Data_Num("k"));

            // A missing table raises System.Exception whose message starts with a fixed prefix.
            Exception ex = Assert.Throws<Exception>(() => db.ImportDataToSQLite(table, "missing"));
            Assert.StartsWith("导入DataTable失败：", ex.Message);
        }

        [Fact]
        public void CellTextIsAppendedReplacedRemovedAndSwapped()
        {
            SQliteHelper db = OpenWithRows();
            // With false the text is appended, so b becomes b,d; with true the value is replaced.
            Assert.True(db.Table_Add_Cell_Value("t", "k", "2", "v", ",d", false));
            Assert.Equal("b,d", db.Query_Row_Column_Value("t", "k", "2", "v")[0]);
            Assert.True(db.Table_Add_Cell_Value("t", "k", "3", "v", "new", true));
            Assert.Equal("new", db.Query_Row_Column_Value("t", "k", "3", "v")[0]);
            // No row has k = 9, so the call reports false.
            Assert.False(db.Table_Add_Cell_Value("t", "k", "9", "v", "x", false));

            // 无分隔符：替换所有子串；有分隔符：只处理整段
            Assert.True(db.Table_Delect_Cell_Value("t", "k", "1", "v", "b", ','));
            Assert.Equal("a,c", db.Query_Row_Column_Value("t", "k", "1", "v")[0]);
            // Only the whole segment c becomes cc.
            Assert.True(db.Table_Update_Cell_Value("t", "k", "1", "v", "c", "cc", ','));
            Assert.Equal("a,cc", db.Query_Row_Column_Value("t", "k", "1", "v")[0]);
            // Without a separator every c substring is replaced, so a,cc becomes a,xx.
            Assert.True(db.Table_Update_Cell_Value("t", "k", "1", "v", "c", "x"));
            Assert.Equal("a,xx", db.Query_Row_Column_Value("t", "k", "1", "v")[0]);
            // Removing every x leaves a with its trailing comma.
            Assert.True(db.Table_Delect_Cell_Value("t", "k", "1", "v", "x"));
            Assert.Equal("a,", db.Query_Row_Column_Value("t", "k", "1", "v")[0]);

            // Passing more than one separator throws.
            Exception ex = Assert.Throws<Exception>(() => db.Table_Delect_Cell_Value("t", "k", "1", "v", "a", ',', ';'));
            Assert.Contains("参数separator数组长度只能为1", ex.Message);
            ex = Assert.Throws<Exception>(() => db.Table_Update_Cell_Value("t", "k", "1", "v", "a", "b", ',', ';'));
            Assert.Contains("参数separator数组长度只能为1", ex.Message);
        }

        [Fact]
        public void QueriesReturnTablesColumnsRowsAndValues()
        {
            SQliteHelper db = OpenWithRows();
            Assert.Equal(new[] { "t" }, db.Query_Table_Name());
            Assert.Equal(2, db.Query_Column_Index("t", "w"));
            // An unknown column name gives 0.
            Assert.Equal(0, db.Query_Column_Index("t", "nosuch"));
            Assert.Equal(3, db.Query_Table_Data("t").Count);
            Assert.Equal(3, db.Query_Table_Data_DataSet("t").Tables[0].Rows.Count);
            // Rows come back in insertion order here, so index 2 is the k = 3 row.
            Assert.Equal("ab", db.Query_Table_Data_DataTable("t").Rows[2]["v"]);

            Assert.Equal("1", db.Query_Table_Row_DataSet("t", "w", "x").Tables[0].Rows[0]["k"]);
            Assert.Equal(2, db.Query_Table_Row_DataTable("t", "w", "x").Rows.Count);
            Assert.Equal("3", db.Query_Table_Row_DataRowCollection("t", "w", "y")[0]["k"]);
            // No matching row gives null instead of an empty collection.
            Assert.Null(db.Query_Table_Row_DataRowCollection("t", "w", "none"));

            // true keeps duplicates in row order; false returns distinct values.
            Assert.Equal(new[] { "x", "x", "y" }, db.Query_Table_Column_Data("t", "w", true));
            Assert.Equal(new[] { "x", "y" }, db.Query_Table_Column_Data("t", "w", false));
            Assert.Equal(new[] { "1", "2" }, db.Query_Row_Column_Value("t", "w", "x", "k"));
            Assert.Equal(3, db.Query_Table_Data_Num("t"));
            // A missing table gives -1 instead of throwing.
            Assert.Equal(-1, db.Query_Table_Data_Num("missing"));

            Assert.True(db.Exist_Whether_Not("t"));
            // The table name match is case-sensitive.
            Assert.False(db.Exist_Whether_Not("T"));
            // The two-argument form checks for a column; the three-argument form checks for a
            // value in that column.
            Assert.True(db.Exist_Whether_Not("t", "w"));
            Assert.False(db.Exist_Whether_Not("t", "z"));
            Assert.True(db.Exist_Whether_Not("t", "v", "ab"));
            Assert.False(db.Exist_Whether_Not("t", "v", "zz"));
        }

        [Fact]
        public void ErrorsReachTheCallerAsTheErrorShowException()
        {
            SQliteHelper db = OpenWithRows();
            // Creating a table that already exists fails. The message names the namespace and the
            // method, then a CRLF, then the SQLite error text.
            Exception ex = Assert.Throws<Exception>(() => db.Table_Add("t", new[] { "a" }));
            Assert.StartsWith("来自命名空间SQLiteHelper中方法Table_Add的错误：\r\n", ex.Message);
            Assert.Contains("already exists", ex.Message);
        }
    }
}
