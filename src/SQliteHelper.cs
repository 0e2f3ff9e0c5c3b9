/*
 * Wraps one SQLite connection, opened in a constructor and held in dbConnection, behind
 * table-level helpers. They create, copy, rename, drop and rebuild tables, add and remove columns,
 * insert, update and delete rows, edit text inside single cells, bulk-import a DataTable, and read
 * tables back as DataSet, DataTable, string arrays or lists. Table and column names are spliced
 * into SQL through QuoteIdentifier, while values are bound as parameters. Most public methods
 * first check dbConnection and throw once CloseConnection has cleared it. Many catch blocks hand
 * the failure to Error_Show, which throws again, so those failures reach the caller as exceptions
 * rather than as false results.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace HelperDLL
{
    /// <summary>
    /// SQliteHelper 类：SQLite数据库访问辅助类。
    /// </summary>
    public class SQliteHelper
    {
        private SQLiteConnection dbConnection;///数据库连接
        private SQLiteCommand dbCommand; ///SQL语句命令类
        private SQLiteDataReader dataReader;///数据读取器
        private SQLiteDataAdapter dataadapter;///数据库适配器
        /// <summary>
        /// Public copy of the settings the connection was opened with; the path-and-password
        /// constructor also stores the password here when one is given.
        /// </summary>
        public SQLiteConnectionStringBuilder dbConnectionstr;///连接字符

        /// <summary>
        /// 数据库是否连接
        /// </summary>
        public bool connectionState
        {
            // False once CloseConnection has set the connection to null.
            get { return dbConnection != null && dbConnection.State == System.Data.ConnectionState.Open; }
        }

        /// <summary>
        /// 数据库构造连接
        /// </summary>
        /// <param name="connectString">数据库连接字符</param>
        public SQliteHelper(string connectString)
        {
            // Any failure while building or opening the connection is rethrown as a plain
            // Exception whose message is the full ex.ToString() text, including the original
            // exception type and stack trace.
            try
            {
                this.dbConnection = new SQLiteConnection(connectString);
                this.dbConnection.Open();
                // The builder is filled from the opened connection's ConnectionString, so
                // dbConnectionstr exposes the same settings the caller passed in.
                this.dbConnectionstr = new SQLiteConnectionStringBuilder();
                this.dbConnectionstr.ConnectionString = this.dbConnection.ConnectionString;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }
        }

        /// <summary>
        /// 数据库构造连接
        /// </summary>
        /// <param name="path">数据库路径</param>
        /// <param name="password">数据库加密密钥</param>
        public SQliteHelper(string path, string password)
        {
            // This constructor has no try block, so a failure in Open propagates to the caller
            // unwrapped.
            dbConnection = new SQLiteConnection();
            dbConnectionstr = new SQLiteConnectionStringBuilder();
            dbConnectionstr.DataSource = path;
            // The password is set only when one is given; with a null or empty password the plain
            // file at path is opened.
            if (!string.IsNullOrEmpty(password))
            {
                dbConnectionstr.Password = password;
            }
            // The builder's text becomes the connection string, and the connection is opened
            // immediately, so the helper is ready for queries as soon as construction returns.
            dbConnection.ConnectionString = dbConnectionstr.ToString();
            dbConnection.Open();
        }

        /// <summary>
        /// 设置密码
        /// </summary>
        /// <param name="password">数据库密码</param>
        /// <returns>成功或失败</returns>
        public bool SetPassword(string password)
        {
            // Calls after CloseConnection land here, because CloseConnection sets dbConnection to
            // null.
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            else
            {
                // Any exception from the provider's SetPassword is swallowed and reported only as
                // false, so the caller gets no reason for the failure.
                try
                {
                    dbConnection.SetPassword(password);
                    return true;
                }
                catch { return false; }
            }
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="password">新密码</param>
        /// <returns></returns>
        public bool ChangePassword(string password)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            // As with SetPassword, a provider failure is turned into false instead of an
            // exception.
            try
            {
                dbConnection.ChangePassword(password);
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// 取消加密
        /// </summary>
        /// <returns>成功或失败</returns>
        public bool Cancel_SetPassword()
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            try
            {
                SQLiteCommand passwordcommand = new SQLiteCommand(dbConnection);
                passwordcommand.CommandText = "PRAGMA rekey = ''";
                // The inner catch rethrows with only the message, and the outer catch then turns
                // that exception into a false result, so the net effect of any failure is false.
                try
                {
                    passwordcommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// 关闭数据库连接
        /// </summary>
        public void CloseConnection()
        {
            // Teardown runs in order: cancel the command, close the reader, then close the
            // connection. Each field is set to null even when it was already null, so calling this
            // twice does no harm, and later calls to other members hit their null checks and
            // throw.
            if (dbCommand != null)
            {
                dbCommand.Cancel();
            }
            dbCommand = null;
            if (dataReader != null)
            {
                dataReader.Close();
            }
            dataReader = null;
            if (dbConnection != null)
            {
                dbConnection.Close();
            }
            dbConnection = null;
        }

        /// <summary>
        /// 向一个数据库中添加数据表
        /// </summary>
        /// <param name="Table_Name">数据表名称</param>
        /// <param name="Columns_Name">列名</param>
        /// <returns>成功或失败</returns>
        public bool Table_Add(string Table_Name, string[] Columns_Name)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            // success turns true only after the create statement has run; any failure goes through
            // Error_Show, which throws, so a failure reaches the caller as an exception.
            bool success = false;
            try
            {
                //数据库列的数据类型设置为text
                List<string> types = new List<string>();
                // Every column gets the same declared type; the trailing space in "text " is why
                // the finished statement ends in "text )".
                for (int i = 0; i < Columns_Name.Length; i++)
                {
                    types.Add("text ");
                }

                // types always has the same length as Columns_Name, so the first branch is taken
                // and max equals the number of column names.
                int max = 0;
                //找出列标头数组和数据类型数组里面数据个数较少的数组
                if (Columns_Name.Length == types.Count)
                    max = Columns_Name.Length;
                else if (Columns_Name.Length > types.Count)
                    max = types.Count;
                else
                    max = Columns_Name.Length;


                //定义添加数据表SQL语句
                string data = "create table " + QuoteIdentifier(Table_Name) + " (";
                // Example with Table_Name t and columns a, b, c: i = 0 appends "a" text, i = 1
                // appends ,"b" text, and i = 2 (the last) appends ,"c" text ), giving create table
                // "t" ("a" text ,"b" text ,"c" text ). With one name the closing parenthesis comes
                // from the max == 1 branch.
                for (int i = 0; i < max; i++)
                {
                    // With an empty Columns_Name the loop never runs and the statement stays open
                    // after "(", so executing it fails and Error_Show throws.
                    if (i == 0)
                    {
                        if (max == 1)
                            data += "" + QuoteIdentifier(Columns_Name[i]) + " " + types[i] + ")";
                        else
                            data += "" + QuoteIdentifier(Columns_Name[i]) + " " + types[i];
                    }
                    else if (i == max - 1)
                    {
                        data += "," + QuoteIdentifier(Columns_Name[i]) + " " + types[i] + ")";
                    }
                    else
                    {
                        data += "," + QuoteIdentifier(Columns_Name[i]) + " " + types[i];
                    }
                }
                // data添加数据表
                SQLiteCommand sqlcreate = new SQLiteCommand(data, dbConnection);
                using (sqlcreate)
                {
                    sqlcreate.ExecuteNonQuery();
                    success = true;
                }
            }
            catch (Exception ex)
            {
                Error_Show("Table_Add", ex.Message);
            }
            return success;
        }

        /// <summary>
        /// 在数据库中按另一个数据表创建一个新的数据表
        /// </summary>
        /// <param name="new_table_name">新的创建的数据表名</param>
        /// <param name="old_table_name">需要复制的数据表名</param>
        /// <param name="copy_data">是否同时复制数据</param>
        /// <returns>成功或失败</returns>
        public bool Table_Copy(string new_table_name, string old_table_name, bool copy_data)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            bool success = false;
            try
            {
                string sql = "";
                // Both forms use CREATE TABLE ... AS SELECT, which takes the new columns from the
                // select result; the where 1=2 condition matches no row, so that form creates the
                // columns without copying data.
                if (copy_data)
                    sql = "create table " + QuoteIdentifier(new_table_name) + " as select * from " + QuoteIdentifier(old_table_name);
                else
                    sql = "create table " + QuoteIdentifier(new_table_name) + " as select * from " + QuoteIdentifier(old_table_name) + " where 1=2";
                //创建一个表 表结构和字段属性 复制old_Table

                SQLiteCommand newcommand = new SQLiteCommand(sql, dbConnection);
                using (newcommand)
                {
                    // Any non-negative count returned by ExecuteNonQuery counts as success;
                    // failures come back through Error_Show as an exception.
                    success = (newcommand.ExecuteNonQuery() >= 0);
                }
            }
            catch (Exception ex)
            {
                Error_Show("Table_Add_From_Old", ex.Message);
            }
            return success;
        }

        /// <summary>
        /// 删除数据库表
        /// </summary>
        /// <param name="tablename">数据库表名</param>
        /// <returns>成功或失败</returns>
        public bool Table_Delect(string tablename)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            bool success = false;
            try
            {
                // The statement has no IF EXISTS, so dropping a table that does not exist fails
                // and Error_Show throws.
                string sqldrop = "Drop table " + QuoteIdentifier(tablename);
                using (SQLiteCommand droptable = new SQLiteCommand(sqldrop, dbConnection))
                {
                    droptable.ExecuteNonQuery();
                }
                success = true;
            }
            catch (Exception ex)
            {
                Error_Show("Table_Delect", ex.Message);
            }
            return success;
        }

        /// <summary>
        /// 删除数据库表中指定列指定值的行
        /// </summary>
        /// <param name="tablename">数据库表名</param>
        /// <param name="keyname">列名</param>
        /// <param name="keyvalue">指定列值</param>
        /// <returns>成功或失败</returns>
        public bool Table_Delete_Row(string tablename, string keyname, string keyvalue)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            bool success = false;
            try
            {
                //定义数据查询SQL语句
                string del_sql;

                // Only the names are quoted into the SQL; the compared value is bound as
                // @keyvalue. For table t, key id and value 7, the text is delete from "t" where
                // "id"=@keyvalue.
                del_sql = "delete from " + QuoteIdentifier(tablename) + " where " + QuoteIdentifier(keyname) + "=@keyvalue";
                SQLiteCommand cmddel = new SQLiteCommand(del_sql, dbConnection);////删除数据表中相应行
                using (cmddel)
                {
                    // A null keyvalue is bound as an empty string, so it matches rows holding
                    // empty text rather than NULL cells.
                    cmddel.Parameters.AddWithValue("@keyvalue", keyvalue ?? "");
                    // success is true only when at least one row was deleted; when no row matches,
                    // the result is false without an exception.
                    success = (cmddel.ExecuteNonQuery() > 0);
                }
            }
            catch (Exception ex)
            {
                Error_Show("Table_Delete_Row", ex.Message);
            }
            return success;
        }

        /// <summary>
        /// 修改表中所有列的列值
        /// </summary>
        /// <param name="tableName">数据库表名</param>
        /// <param name="Index">指定的列索引值</param>
        /// <param name="values">修改过后的列值</param>
        /// <returns>成功或失败</returns>
        public bool Table_Update_Row(string tableName, int[] Index, string[] values)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            bool success = false;
            //指定的搜索索引转换为整数构成的List集合
            List<int> Indexs = Index.ToList<int>();
            try
            {
                //定义修改表中列名和列值
                string NewListValue = "update " + QuoteIdentifier(tableName) + " set ";
                //查选数据表中列名
                List<string> listColumns = Query_Table_Columns(tableName);

                //判断输入的行值长度是否与表中列数相同
                if (listColumns.Count != values.Length)
                {
                    throw new Exception("values的长度与表中列数不同");
                }

                //修改列名对应列值
                for (int i = 0; i < values.Length; i++)
                {
                    // Positions named in Index are skipped here because they go into the where
                    // clause instead.
                    if (Indexs.IndexOf(i) < 0)
                    {
                        NewListValue += QuoteIdentifier(listColumns[i]) + "=@v" + i + ",";
                    }
                }
                // Example: columns id, name, age, Index {0} and three values. After the loop the
                // text is update "t" set "name"=@v1,"age"=@v2, and TrimEnd removes the final comma
                // before " where " is added.
                NewListValue = NewListValue.TrimEnd(',') + " where ";

                //定义的搜索条件语句
                for (int i = 0; i < Index.Length; i++)
                {
                    // Each key position adds "col"=@vN and, so the example gains "id"=@v0 and; an
                    // Index entry outside the column range throws here and is rethrown by
                    // Error_Show.
                    NewListValue += QuoteIdentifier(listColumns[Index[i]]) + "=@v" + Index[i] + " and";
                }
                // Cutting at the last space removes the dangling " and", leaving update "t" set
                // "name"=@v1,"age"=@v2 where "id"=@v0. With an empty Index it cuts the space after
                // where, so the statement ends in where and cannot run.
                NewListValue = NewListValue.Remove(NewListValue.LastIndexOf(" "));

                SQLiteCommand readupdate = new SQLiteCommand(NewListValue, dbConnection);
                using (readupdate)
                {
                    // Every value is bound, including the key values, because the where clause
                    // uses the same @v names as the set clause; null values are bound as empty
                    // strings.
                    for (int i = 0; i < values.Length; i++)
                        readupdate.Parameters.AddWithValue("@v" + i, values[i] ?? "");
                    success = readupdate.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                Error_Show("Table_Update_Row", ex.Message);
            }
            return success;
        }

        /// <summary>
        /// 修改数据库表中指定列满足条件表达式的表达式后的列值
        /// </summary>
        /// <param name="tablename">数据库表名</param>
        /// <param name="columns">列名构成的数组，数组长度与values相同，列名与列值一一对应
        /// 当condition_number>1时，根据columns与values对应列名-列值的关系构成条件表达式，表达式必须满足
        /// 所有的列名都有对应的列名，否则返回false。比如：columns[i] = a, 那么对应的values[i] 有且只有 1 个元素，否则修改失败。
        /// 当condition_number=1时，columns数组和values数组没有对应关系，修改数据的条件和要修改的数据可以任意假定，比如：
        /// 需要修改a的值，那么对应条件可以在values中数组长度范围内任意假定</param>
        /// <param name="values">修改后的列值，数组长度与列名数组长度相同，当condition_number=1时，不相同略过相同的进行修改</param>
        /// <param name="condition_number">条件表达式长度，比如a=3的a就属于条件表达式， 0<condition_number<columns.Length</param>
        /// <returns>成功或失败</returns>
        public bool Table_Update_Row(string tablename, string[] columns, string[] values, int condition_number)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            bool success = false;
            try
            {
                //定义修改语句
                //查选数据表中列名
                List<string> listColumns = Query_Table_Columns(tablename);

                // Each requested name must match exactly one table column, using case-sensitive
                // comparison; otherwise the method returns false at once without running any SQL.
                for (int i = 0; i < columns.Length; i++)
                {
                    int matchcount = 0;
                    for (int j = 0; j < listColumns.Count; j++)
                    {
                        if (listColumns[j] == columns[i])
                            matchcount++;
                    }
                    if (matchcount != 1)
                        return false;//如果列标头不存在或者相同列标头不止一个的话 返回false
                }

                //取出columns和values中长度较短的数组
                int max = 0;
                // max is the shorter of the two array lengths, so any extra names or values are
                // ignored.
                if (columns.Length == values.Length)
                    max = columns.Length;
                else if (columns.Length > values.Length)
                    max = values.Length;
                else
                    max = columns.Length;

                // The first max - condition_number entries form the set clause and the last
                // condition_number entries form the where clause, joined by and.
                string SQL_Update_NewValue = "update " + QuoteIdentifier(tablename) + " set ";
                // Example with max 4 and condition_number 2: i = 0 adds "a" = @v0, i = 1 matches
                // max - condition_number - 1 and adds ,"b" = @v1 where, i = 2 adds "c" = @v2 and,
                // and i = 3 adds "d" = @v3;. The result is update "t" set "a" = @v0,"b" = @v1
                // where "c" = @v2 and "d" = @v3;.
                for (int i = 0; i < max; i++)
                {
                    if (i == 0)
                    {
                        // When only one column is being set, that is max - condition_number == 1,
                        // the where keyword follows the first assignment directly, and the branch
                        // at i == max - condition_number - 1 is then never reached.
                        if (max - condition_number == 1)
                            SQL_Update_NewValue += " " + QuoteIdentifier(columns[i]) + " = @v" + i + " where ";
                        else
                            SQL_Update_NewValue += " " + QuoteIdentifier(columns[i]) + " = @v" + i;
                    }
                    else if (i <= max - condition_number - 2)
                    {
                        SQL_Update_NewValue += "," + QuoteIdentifier(columns[i]) + " = @v" + i;
                    }
                    else if (i == max - condition_number - 1)
                    {
                        SQL_Update_NewValue += "," + QuoteIdentifier(columns[i]) + " = @v" + i + " where ";
                    }
                    else
                    {
                        // With one condition there is a single trailing entry, so it always ends
                        // the statement with a semicolon; with several, only the last one does and
                        // the others end in and.
                        if (condition_number == 1)
                        {
                            SQL_Update_NewValue += " " + QuoteIdentifier(columns[i]) + " = @v" + i + ";";
                        }
                        else
                        {
                            if (i == max - 1)
                                SQL_Update_NewValue += " " + QuoteIdentifier(columns[i]) + " = @v" + i + ";";
                            else
                                SQL_Update_NewValue += " " + QuoteIdentifier(columns[i]) + " = @v" + i + " and ";
                        }
                    }
                }
                SQLiteCommand SQLiteCommand_Update = new SQLiteCommand(SQL_Update_NewValue, dbConnection);
                using (SQLiteCommand_Update)
                {
                    // Parameters @v0 to @v(max-1) are bound in the same order as the names, so set
                    // values and condition values both come from values by position.
                    for (int i = 0; i < max; i++)
                        SQLiteCommand_Update.Parameters.AddWithValue("@v" + i, values[i] ?? "");
                    success = (SQLiteCommand_Update.ExecuteNonQuery() > 0);
                }
            }
            catch (Exception ex)
            {
                Error_Show("Table_Update_Row", ex.Message);
            }
            return success;
        }

        /// <summary>
        /// 将DataTable导入或替换数据库的同名数据表中
        /// </summary>
        /// <param name="dataTable">DataTable数据集</param>
        /// <param name="tableName">导入的数据库同名表名</param>
        public void ImportDataToSQLite(DataTable dataTable, string tableName)
        {
            try
            {
                // All inserts run inside one transaction; if any row throws, control leaves the
                // using block before Commit, and disposing an uncommitted transaction rolls it
                // back, so either every row is written or none is.
                using (var transaction = dbConnection.BeginTransaction())
                {
                    // This method has no null check of its own; after CloseConnection the null
                    // connection throws inside the try and is rewrapped with the import prefix.
                    using (SQLiteCommand command = dbConnection.CreateCommand())
                    {
                        //动态生成带参数的Insert语句
                        string name = string.Join(",", (from DataColumn c in dataTable.Columns
                                                        select QuoteIdentifier(c.ColumnName)).ToArray()
                                            );

                        // For a DataTable with columns A and B this yields @p0,@p1, and the
                        // statement reads INSERT OR REPLACE INTO "t" ("A","B") VALUES (@p0,@p1).
                        string value = string.Join(",", (from int i in Enumerable.Range(0, dataTable.Columns.Count)
                                                         select "@p" + i).ToArray()
                                            );

                        // INSERT OR REPLACE deletes any existing row that conflicts on a unique or
                        // primary key before inserting, so a repeated key replaces the old row
                        // instead of failing.
                        string insertQuery = string.Format("INSERT OR REPLACE INTO {0} ({1}) VALUES ({2})", QuoteIdentifier(tableName), name, value);

                        command.CommandText = insertQuery;

                        foreach (DataRow row in dataTable.Rows)
                        {
                            // The command is reused for every row, so the previous row's
                            // parameters are cleared before the same @p names are added again.
                            command.Parameters.Clear();
                            for (int i = 0; i < dataTable.Columns.Count; i++)
                            {
                                //根据DataTable中每行的列序号和值，为SQL添加参数值
                                //"@p" + i为Insert语句的参数名，row[i]是DataRow的指定列的值
                                command.Parameters.AddWithValue("@p" + i, row[i]);
                            }
                            command.ExecuteNonQuery();
                        }
                    }
                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("导入DataTable失败：" + ex.Message);
            }
        }

        /// <summary>
        /// 清空数据表中所有数据
        /// </summary>
        /// <param name="TableName"></param>
        /// <returns></returns>
        public bool TableDataDelete(string TableName)
        {
            if (dbConnection == null)
            {
                throw new Exception("连接对象为空");
            }
            try
            {
                StringBuilder _SqlStr = new StringBuilder();
                // DELETE without a where clause removes every row but keeps the table and its
                // columns.
                _SqlStr.AppendFormat("DELETE FROM {0}", QuoteIdentifier(TableName));
                using (SQLiteCommand deletecommand = new SQLiteCommand(_SqlStr.ToString(), dbConnection))
                {
                    deletecommand.ExecuteNonQuery();
                    // true is returned even when the table had no rows; any failure is rethrown
                    // with the prefix below instead of producing false.
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("清空原有表时出现错误：" + ex.Message);
            }
        }

        /// <summary>
        /// 向数据库表中添加新的一行
        /// </summary>
        /// <param name="tablename">数据库表名</param>
        /// <param name="values">新的一行的列值，与表中列数一一对应</param>
        /// <returns>成功或失败</returns>
        public bool Table_Row_Add(string tablename, string[] values)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            bool success = false;
            try
            {
                //创建数据表添加行命令语句
                string inserttolist = "insert into " + QuoteIdentifier(tablename) + " values (";
                // The insert names no columns, so values must supply one entry per table column in
                // table order. For two values the text is insert into "t" values (@v0,@v1); an
                // empty array leaves "values (" unclosed and the insert fails.
                for (int i = 0; i < values.Length; i++)
                {
                    if (i == values.Length - 1)
                        inserttolist += "@v" + i + ")";
                    else
                        inserttolist += "@v" + i + ",";
                }
                //执行添加命令
                using (SQLiteCommand sqlinsert = new SQLiteCommand(inserttolist, dbConnection))
                {
                    for (int i = 0; i < values.Length; i++)
                        sqlinsert.Parameters.AddWithValue("@v" + i, values[i] ?? "");
                    // Null entries are bound as empty strings; success is true when the insert
                    // reports at least one row.
                    success = (sqlinsert.ExecuteNonQuery() > 0);
                }
            }
            catch (Exception ex)
            {
                Error_Show("Table_Row_Add", ex.Message);
            }
            return success;
        }

        /// <summary>
        /// 查询数据库表中所有列名
        /// </summary>
        /// <param name="tablename">数据库表名</param>
        /// <returns>数据库表中的所有列名列表</returns>
        public List<string> Query_Table_Columns(string tablename)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            List<string> allColumnsName = new List<string>();
            try
            {
                string selectcol = "PRAGMA table_info(" + QuoteIdentifier(tablename) + ")";
                using (SQLiteCommand cmd = new SQLiteCommand(selectcol, dbConnection))
                {
                    using (SQLiteDataReader sqlDataReader = cmd.ExecuteReader())
                    {
                        while (sqlDataReader.Read())
                        {
                            allColumnsName.Add(sqlDataReader["Name"].ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Error_Show("Select_Table_Column_Name", ex.Message);
            }
            return allColumnsName;
        }

        /// <summary>
        /// 查询数据库表中指定列的索引值
        /// </summary>
        /// <param name="tablename">数据库表名</param>
        /// <param name="colname">列名</param>
        ///<returns>列索引值，未找到时为0</returns>
        public int Query_Column_Index(string tablename, string colname)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            // index starts at 0 and stays 0 when no column matches, which is the same value as a
            // match on the first column.
            int index = 0;
            try
            {
                List<string> allColumns = Query_Table_Columns(tablename);
                for (int i = 0; i < allColumns.Count; i++)
                {
                    // The match is an ordinal, case-sensitive string comparison, and the first
                    // match wins.
                    if (allColumns[i] == colname)
                    {
                        index = i;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Error_Show("Select_Column_Name_Index", ex.Message);
            }
            return index;
        }

        /// <summary>
        /// 查询数据库一个表中所有行的数据
        /// </summary>
        /// <param name="tablename">数据库表名</param>
        /// <returns>该表中所有行的数据</returns>
        public DataSet Query_Table_Data_DataSet(string tablename)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            DataSet ds = new DataSet();
            //查询语句
            string sql = "select * from " + QuoteIdentifier(tablename);
            // This overload has no try block, so errors from Fill, such as a missing table,
            // propagate unwrapped. The local adapter has the same name as the dataadapter field
            // and hides it here.
            using (SQLiteDataAdapter dataadapter = new SQLiteDataAdapter(sql, dbConnection))
            {
                dataadapter.Fill(ds);
            }
            return ds;
        }

        /// <summary>
        /// 查询数据库一个表中所有行的数据，返回一个DataTable
        /// </summary>
        /// <param name="tablename"></param>
        /// <returns></returns>
        public DataTable Query_Table_Data_DataTable(string tablename)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            try
            {
                //保存读取的数据
                DataSet ds = new DataSet();
                string sql = "select * from " + QuoteIdentifier(tablename);
                using (SQLiteDataAdapter dataadapter = new SQLiteDataAdapter(sql, dbConnection))
                {
                    dataadapter.Fill(ds);
                }
                // A select fills one table, so the first table holds every row; a null return
                // covers the case where Fill added no table.
                if (ds.Tables.Count > 0) return ds.Tables[0];
                else return null;
            }
            catch (Exception ex)
            {
                Error_Show("Query_Table_Data", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 查询数据库一个表中所有行的数据
        /// </summary>
        /// <param name="tablename">数据库表名</param>
        /// <returns>该表中存储的一个包含所有值的字符串数组</returns>
        public List<string[]> Query_Table_Data(string tablename)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            List<string[]> ListTable = new List<string[]>();
            try
            {
                //查选数据表中列名
                List<string> listColumn = Query_Table_Columns(tablename);

                // The select uses *, so its columns and the names from Query_Table_Columns
                // describe the same table.
                string sql = "select * from " + QuoteIdentifier(tablename);

                //读取数据表中相应数据
                using (SQLiteDataAdapter dataadapter = new SQLiteDataAdapter(sql, dbConnection))
                {
                    DataSet ds = new DataSet();
                    dataadapter.Fill(ds);

                    //读取总行数
                    int num = 0;
                    // num adds up rows across all tables, although rows are then read from
                    // Tables[0]; a single select fills only that one table.
                    foreach (DataTable dt in ds.Tables)
                    {
                        num += dt.Rows.Count;
                    }

                    //训练数据表中数据生成相应数据数组
                    for (int i = 0; i < num; i++)
                    {
                        string[] rowValues = new string[listColumn.Count];
                        for (int j = 0; j < listColumn.Count; j++)
                        {
                            // Each cell is looked up by column name and turned into text with
                            // ToString, so NULL cells become empty strings. Every array has one
                            // entry per column in table order.
                            rowValues[j] = ds.Tables[0].Rows[i][listColumn[j]].ToString();
                        }
                        ListTable.Add(rowValues);
                    }
                }
            }
            catch (Exception ex)
            {
                // This catch passes ex.ToString(), so the rethrown message also includes the
                // original exception type and stack trace.
                Error_Show("Table_Data_Array", ex.ToString());
            }
            return ListTable;
        }

        /// <summary>
        /// 更改数据库表名
        /// </summary>
        /// <param name="old_table_name">原来的数据库表名</param>
        /// <param name="new_table_name">更新后的数据库表名</param>
        /// <returns>成功或失败</returns>
        public bool Table_Update_Name(string old_table_name, string new_table_name)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            bool success = false;
            try
            {
                string sql = "alter table " + QuoteIdentifier(old_table_name) + " rename to " + QuoteIdentifier(new_table_name);
                //更改表名
                SQLiteCommand sqlalter = new SQLiteCommand(sql, dbConnection);
                using (sqlalter)
                {
                    // A schema statement changes no rows, so returning without an exception counts as success.
                    success = (sqlalter.ExecuteNonQuery() >= 0);
                }
            }
            catch (Exception ex)
            {
                Error_Show("Table_Update_Name", ex.Message);
            }
            return success;
        }

        /// <summary>
        /// 在数据库的数据表的后插入新的列
        /// </summary>
        /// <param name="tablename">数据库表名</param>
        /// <param name="columnname">新的一列的列名，只存在一列</param>
        /// <returns>成功或失败</returns>
        public bool Table_Column_Add(string tablename, string columnname)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            bool success = false;
            try
            {
                //修改数据表列名和个数
                string addcolumn = "alter table " + QuoteIdentifier(tablename) + " add column " + QuoteIdentifier(columnname) + " text";
                SQLiteCommand sqladdcol = new SQLiteCommand(addcolumn, dbConnection);
                using (sqladdcol)
                {
                    // A schema statement changes no rows, so returning without an exception counts as success.
                    success = sqladdcol.ExecuteNonQuery() >= 0;
                }
            }
            catch (Exception ex)
            {
                Error_Show("Table_Column_Add", ex.Message);
            }
            return success;
        }

        /// <summary>
        /// 查询数据库中所有数据表的名称
        /// </summary>
        /// <returns>该数据库下所有数据表的名称列表</returns>
        public List<string> Query_Table_Name()
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            List<string> allTableName = new List<string>();
            // Names come back in alphabetical order; internal tables such as sqlite_sequence also
            // appear here when they exist. This method has no try block, so errors propagate
            // unwrapped.
            string select = "select name from sqlite_master where type='table' order by name";
            using (SQLiteCommand selecttable = new SQLiteCommand(select, dbConnection))
            {
                using (SQLiteDataReader sqlTableName = selecttable.ExecuteReader())
                {
                    while (sqlTableName.Read())
                    {
                        allTableName.Add(sqlTableName["Name"].ToString());
                    }
                }
            }
            return allTableName;
        }

        /// <summary>
        /// 查询数据库中是否存在指定名称的数据表
        /// </summary>
        /// <param name="tablename">数据库表名</param>
        /// <returns>存在或不存在</returns>
        public bool Exist_Whether_Not(string tablename)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            List<string> alltablename = Query_Table_Name();
            // IndexOf compares names ordinally, so a name that differs from the stored one only in
            // letter case is reported as missing.
            return (alltablename.IndexOf(tablename) >= 0);
        }

        /// <summary>
        /// 查询数据库一个表中是否存在指定的一列
        /// </summary>
        /// <param name="tablename">数据库表名</param>
        /// <param name="column">指定的一列（只有一列）</param>
        /// <returns>存在或不存在</returns>
        public bool Exist_Whether_Not(string tablename, string column)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            List<string> allcolumnname = Query_Table_Columns(tablename);
            // A missing table gives an empty column list, so the result is then false instead of
            // an exception.
            return (allcolumnname.IndexOf(column) >= 0);
        }

        /// <summary>
        /// 查询数据库表中是否存在满足条件的行
        /// </summary>
        /// <param name="tablename">数据库表名</param>
        /// <param name="columnname">列名</param>
        /// <param name="columnvalue">列值</param>
        /// <returns>数据库一个表中存在满足条件的行则返回true ，数据库表中不存在满足条件的行则返回false</returns>
        public bool Exist_Whether_Not(string tablename, string columnname, string columnvalue)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            bool success = false;
            //定义查询数据表中某列是否有指定值语句
            try
            {
                string selectrows = "select * from " + QuoteIdentifier(tablename) + " where " + QuoteIdentifier(columnname) + "=@columnvalue;";
                // Every matching row is loaded into a DataSet just to count it; the value is bound
                // as a parameter, and null is bound as an empty string.
                SQLiteDataAdapter dataadapter = new SQLiteDataAdapter(selectrows, dbConnection);
                using (dataadapter)
                {
                    dataadapter.SelectCommand.Parameters.AddWithValue("@columnvalue", columnvalue ?? "");
                    DataSet ds = new DataSet();
                    dataadapter.Fill(ds);
                    int rows = 0;
                    foreach (DataTable dt in ds.Tables)
                        rows += dt.Rows.Count;
                    if (rows > 0)
                        success = true;
                    else
                        success = false;
                }
            }
            catch (Exception ex)
            {
                Error_Show("Repeat_Add_Row", ex.Message);
            }
            return success;
        }

        /// <summary>
        /// 查询数据库表中指定列的所有值
        /// </summary>
        /// <param name="tablename">数据库表名</param>
        /// <param name="column">指定列</param>
        /// <param name="repeat">列值是否可以重复</param>
        /// <returns>该表格中指定列的所有值</returns>
        public List<string> Query_Table_Column_Data(string tablename, string column, bool repeat)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            List<string> data = new List<string>();
            string tabledata = "select * from " + QuoteIdentifier(tablename);
            using (SQLiteDataAdapter sda = new SQLiteDataAdapter(tabledata, dbConnection))
            {
                DataSet dataSet = new DataSet();
                sda.Fill(dataSet);
                // With repeat true every cell of the column is returned in row order. With repeat
                // false only the first occurrence of each text is kept, in order of first
                // appearance, so a, b, a becomes a, b.
                if (repeat)
                {
                    for (int i = 0; i < dataSet.Tables[0].Rows.Count; i++)
                    {
                        // The column is looked up by name in each row; an unknown name throws, and
                        // with no try block the exception reaches the caller unwrapped.
                        data.Add(dataSet.Tables[0].Rows[i][column].ToString());
                    }
                }
                else
                {
                    for (int i = 0; i < dataSet.Tables[0].Rows.Count; i++)
                    {
                        bool found = false;
                        // Duplicates are found by a linear scan over the values collected so far,
                        // comparing their text forms.
                        for (int j = 0; j < data.Count; j++)
                        {
                            if (data[j] == dataSet.Tables[0].Rows[i][column].ToString())
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                            data.Add(dataSet.Tables[0].Rows[i][column].ToString());
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// 查找表中指定列满足指定行中的某列值
        /// </summary>
        /// <param name="tablename">数据库表名</param>
        /// <param name="conditions_column">条件列名</param>
        /// <param name="conditions_value">条件列名对应的列值</param>
        /// <param name="target_column">目标列名</param>
        /// <returns>满足条件的目标列名对应的列值构成的字符串数组</returns>
        public string[] Query_Row_Column_Value(string tablename, string conditions_column, string conditions_value, string target_column)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            //定义查询数据表中满足条件的所有行的语句
            string sql = "select * from " + QuoteIdentifier(tablename) + " where " + QuoteIdentifier(conditions_column) + " = @conditions_value";
            SQLiteDataAdapter sqlDataAdapter = new SQLiteDataAdapter(sql, dbConnection);

            using (sqlDataAdapter)
            {
                sqlDataAdapter.SelectCommand.Parameters.AddWithValue("@conditions_value", conditions_value ?? "");
                DataSet ds = new DataSet();
                sqlDataAdapter.Fill(ds);
                // The target column is located by position: select * returns columns in the order
                // used by Query_Column_Index. A name that is not found resolves to position 0, so
                // the first column's values come back.
                int index = Query_Column_Index(tablename, target_column);
                // The array has one entry per matching row, so no matching row gives an empty
                // array rather than null.
                string[] str = new string[ds.Tables[0].Rows.Count];
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    str[i] = ds.Tables[0].Rows[i][index].ToString();
                }
                return str;
            }
        }

        /// <summary>
        /// 向表中指定条件指定列中添加值
        /// </summary>
        /// <param name="tablename">数据库表名</param>
        /// <param name="keyname">指定列名</param>
        /// <param name="keyvalue">保证指定列名唯一的列值</param>
        /// <param name="colname">目标列名</param>
        /// <param name="value">添加文本</param>
        /// <param name="deleteold">是否丢弃旧文本；为false时将文本追加到旧文本之后</param>
        /// <returns>是否插入成功</returns>
        public bool Table_Add_Cell_Value(string tablename, string keyname, string keyvalue, string colname, string value, bool deleteold)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            try
            {
                // When appending, the current text of the first matching row is read and the new
                // text goes after it: old ab plus value cd stores abcd. If no row matches, oldstr
                // is empty, indexing it throws, and the catch returns false.
                if (!deleteold)
                {
                    string[] oldstr = Query_Row_Column_Value(tablename, keyname, keyvalue, colname);
                    value = oldstr[0] + value;
                }
                //修改语句
                string sql = "update " + QuoteIdentifier(tablename) + " set " + QuoteIdentifier(colname) + " = @value where " + QuoteIdentifier(keyname) + " = @keyvalue";
                SQLiteCommand updatesql = new SQLiteCommand(sql, dbConnection);
                using (updatesql)
                {
                    updatesql.Parameters.AddWithValue("@value", value ?? "");
                    updatesql.Parameters.AddWithValue("@keyvalue", keyvalue ?? "");
                    return updatesql.ExecuteNonQuery() > 0;
                }
            }
            catch
            {
                // Unlike most methods here, any failure in this method is reported as false
                // instead of being rethrown through Error_Show.
                return false;
            }
        }

        /// <summary>
        /// 从表中指定条件指定列中删除某值
        /// </summary>
        /// <param name="tablename">数据库表名</param>
        /// <param name="keyname">指定列名</param>
        /// <param name="keyvalue">保证主键唯一性的指定列名对应的列值</param>
        /// <param name="colname">操作列名</param>
        /// <param name="value">删除文本</param>
        /// <returns></returns>
        public bool Table_Delect_Cell_Value(string tablename, string keyname, string keyvalue, string colname, string value, params char[] separator)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            try
            {
                //得到旧的该位置上的值
                string[] str = Query_Row_Column_Value(tablename, keyname, keyvalue, colname);
                string newstring = "";

                //更新数据库中对应的Cells值
                if (separator.Length == 0)
                {
                    // With no separator every occurrence of value is removed as a substring: a,b,c
                    // with value b becomes a,,c.
                    newstring = str[0].Replace(value, "");
                }
                else if (separator.Length == 1)
                {
                    // With one separator the text is split into pieces, and pieces equal to value
                    // are dropped: a,b,c with value b and separator ',' gives a,c, then the final
                    // Trim removes the trailing separator.
                    var sentences = str[0].Split(separator);
                    for (int i = 0; i < sentences.Length; i++)
                    {
                        if (sentences[i] != value)
                            newstring += sentences[i] + separator[0];
                    }
                    // Trim removes the separator from both ends, so a leading separator in the
                    // stored text is dropped as well.
                    newstring = newstring.Trim(separator[0]);
                }
                else
                {
                    // Passing two or more separators throws here; the catch below sends that
                    // through Error_Show, so it reaches the caller as an exception.
                    throw new Exception("参数separator数组长度只能为1");
                }
                string sql = "update " + QuoteIdentifier(tablename) + " set " + QuoteIdentifier(colname) + " = @value where " + QuoteIdentifier(keyname) + " = @keyvalue";
                SQLiteCommand updatesql = new SQLiteCommand(sql, dbConnection);
                using (updatesql)
                {
                    updatesql.Parameters.AddWithValue("@value", newstring ?? "");
                    updatesql.Parameters.AddWithValue("@keyvalue", keyvalue ?? "");
                    return updatesql.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                Error_Show("Table_Delect_Cell_Value", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 修改表中指定条件指定列中的某值
        /// </summary>
        /// <param name="tablename">数据库表名</param>
        /// <param name="keyname">指定列名</param>
        /// <param name="keyvalue">保证主键唯一性的指定列名对应的列值</param>
        /// <param name="colname">操作列名</param>
        /// <param name="oldvalue">作为修改的文本</param>
        /// <param name="newvalue">新的文本</param>
        /// <param name="separator">新旧值之间的分隔符</param>
        /// <returns></returns>
        public bool Table_Update_Cell_Value(string tablename, string keyname, string keyvalue, string colname, string oldvalue, string newvalue, params char[] separator)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            try
            {
                //得到旧的该位置上的值
                string[] str = Query_Row_Column_Value(tablename, keyname, keyvalue, colname);
                string newstring = "";

                //更新数据库中对应的Cells值
                if (separator.Length == 0)
                {
                    // Without a separator every substring occurrence is replaced: a,b,c with
                    // oldvalue b and newvalue x becomes a,x,c.
                    newstring = str[0].Replace(oldvalue, newvalue);
                }
                else if (separator.Length == 1)
                {
                    // With one separator only whole pieces equal to oldvalue are swapped, so with
                    // oldvalue b the piece bb stays as it was; the rebuilt text is trimmed of the
                    // separator at both ends.
                    var sentences = str[0].Split(separator);
                    for (int i = 0; i < sentences.Length; i++)
                    {
                        if (sentences[i] != oldvalue)
                            newstring += sentences[i] + separator[0];
                        else
                            newstring += newvalue + separator[0];
                    }
                    newstring = newstring.Trim(separator[0]);
                }
                else
                {
                    throw new Exception("参数separator数组长度只能为1");
                }
                string sql = "update " + QuoteIdentifier(tablename) + " set " + QuoteIdentifier(colname) + " = @value where " + QuoteIdentifier(keyname) + " = @keyvalue";
                SQLiteCommand updatesql = new SQLiteCommand(sql, dbConnection);
                using (updatesql)
                {
                    updatesql.Parameters.AddWithValue("@value", newstring ?? "");
                    updatesql.Parameters.AddWithValue("@keyvalue", keyvalue ?? "");
                    return updatesql.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception ex)
            {
                Error_Show("Table_Delect_Cell_Value", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Always throws, never returns. The message joins the given method label and the error
        /// detail on separate lines, so callers that catch and call this rethrow instead of
        /// returning their failure value.
        /// </summary>
        private void Error_Show(string methods, string ee)
        { throw new Exception("来自命名空间SQLiteHelper中方法" + methods + "的错误：" + "\r\n" + ee); }

        /// <summary>
        /// Wraps a name in double quotes and doubles any quote inside it, so my"tab becomes
        /// "my""tab"; a null name is treated as an empty one. Every table and column name in this
        /// class goes through here before it is put into SQL.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "\"" + (name ?? "").Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// 指定列名为指定列值的行查询
        /// </summary>
        /// <param name="tablename">数据库表名</param>
        /// <param name="key_name">指定列名</param>
        /// <param name="key_value">指定列列值</param>
        /// <returns>指定行列构成的DataSet集合</returns>
        public DataSet Query_Table_Row_DataSet(string tablename, string key_name, string key_value)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            try
            {
                string cmdstr = "select * from " + QuoteIdentifier(tablename) + " where " + QuoteIdentifier(key_name) + "=@key_value";
                SQLiteDataAdapter dataadapter = new SQLiteDataAdapter(cmdstr, dbConnection);
                using (dataadapter)
                {
                    // All rows matching the key are returned; the key is bound as a parameter, and
                    // null is bound as an empty string.
                    dataadapter.SelectCommand.Parameters.AddWithValue("@key_value", key_value ?? "");
                    DataSet ds = new DataSet();
                    dataadapter.Fill(ds);
                    return ds;
                }
            }
            catch (Exception ex)
            {
                Error_Show("Query_Table_Row", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 指定列名为指定列值的行查询，返回一个DataTable
        /// </summary>
        /// <param name="key_name"></param>
        /// <param name="key_value"></param>
        /// <returns></returns>
        public DataTable Query_Table_Row_DataTable(string tablename, string key_name, string key_value)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            try
            {
                string cmdstr = "select * from " + QuoteIdentifier(tablename) + " where " + QuoteIdentifier(key_name) + "=@key_value";
                SQLiteDataAdapter dataadapter = new SQLiteDataAdapter(cmdstr, dbConnection);
                using (dataadapter)
                {
                    dataadapter.SelectCommand.Parameters.AddWithValue("@key_value", key_value ?? "");
                    DataSet ds = new DataSet();
                    dataadapter.Fill(ds);
                    // A select fills one table, so the first table holds every matching row; a
                    // null return covers the case where Fill added no table.
                    if (ds.Tables.Count > 0) return ds.Tables[0];
                    else return null;
                }
            }
            catch (Exception ex)
            {
                Error_Show("Query_Table_Row", ex.Message);
                return null;
            }
        }

        public DataRowCollection Query_Table_Row_DataRowCollection(string tablename, string key_name, string key_value)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            try
            {
                string cmdstr = "select * from " + QuoteIdentifier(tablename) + " where " + QuoteIdentifier(key_name) + "=@key_value";
                SQLiteDataAdapter dataadapter = new SQLiteDataAdapter(cmdstr, dbConnection);
                using (dataadapter)
                {
                    dataadapter.SelectCommand.Parameters.AddWithValue("@key_value", key_value ?? "");
                    DataSet ds = new DataSet();
                    dataadapter.Fill(ds);

                    // null is returned when no row matches, so callers must check for null rather
                    // than for an empty collection.
                    if (ds.Tables[0].Rows.Count > 0) return ds.Tables[0].Rows;
                    else return null;
                }
            }
            catch (Exception ex)
            {
                Error_Show("Query_Table_Row", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 查询数据库表中总数据量
        /// </summary>>
        /// <param name="tablename">表名</param>
        /// <returns>总数据量</returns>
        public int Query_Table_Data_Num(string tablename)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            try
            {
                // The count is taken by loading every row into a DataSet, so the cost grows with
                // the table size.
                string sql = "select * from " + QuoteIdentifier(tablename);
                using (SQLiteDataAdapter dataadapter = new SQLiteDataAdapter(sql, dbConnection))
                {
                    DataSet ds = new DataSet();
                    dataadapter.Fill(ds);
                    return ds.Tables[0].Rows.Count;
                }
            }
            catch
            {
                // Any failure inside the try, such as a missing table, gives -1; a cleared
                // connection still throws before the try.
                return -1;
            }
        }

        ///<summary>
        /// 删除数据库中指定的列
        /// </summary>
        /// <param name="tablename">需要删除的列所在的表名</param>
        /// <param name="colname">需要删除的列名</param>
        /// <returns></returns>
        public bool Table_Delete_Columns(string tablename, string colname)
        {
            if (dbConnection == null)
            {
                throw new Exception("未实例化一个SQLiteConnection类");
            }
            bool success = true;

            // keepColumns holds every column except the one named, in table order, compared
            // case-sensitively. If no column matches colname, all columns are kept and the table
            // is rebuilt with the same names.
            List<string> allColumns = Query_Table_Columns(tablename);
            List<string> keepColumns = new List<string>();
            for (int i = 0; i < allColumns.Count; i++)
            {
                if (colname != allColumns[i])
                    keepColumns.Add(allColumns[i]);
            }

            // Example with columns id, name, age and colname name: this gives create temp table
            // temp_table("id" text,"age" text). Every kept column is declared text, and the
            // statement fails if a temp_table already exists.
            string sql_1 = "create temp table temp_table(";
            for (int i = 0; i < keepColumns.Count; i++)
            {
                if (i != keepColumns.Count - 1)
                    sql_1 += QuoteIdentifier(keepColumns[i]) + " text,";
                else
                    sql_1 += QuoteIdentifier(keepColumns[i]) + " text)";

            }

            string columnlist = "";
            for (int i = 0; i < keepColumns.Count; i++)
            {
                if (i != keepColumns.Count - 1)
                    columnlist = columnlist + QuoteIdentifier(keepColumns[i]) + ",";
                else
                    columnlist += QuoteIdentifier(keepColumns[i]);
            }

            // The same quoted column list is used on both sides of each copy, so values move by
            // name and keep their column pairing.
            string sql_2 = "insert into temp_table(" + columnlist + ") select " + columnlist + " from " + QuoteIdentifier(tablename);
            string sql_3 = "drop table " + QuoteIdentifier(tablename);
            string sql_4 = "insert into " + QuoteIdentifier(tablename) + " (" + columnlist + ") select " + columnlist + " from temp_table";
            string sql_5 = "drop table temp_table";

            // These statements run one by one in a fixed order: create the temp table, copy the
            // kept columns into it, drop the original, create it again with Table_Add, copy back,
            // and drop the temp table. None of them run inside a transaction, so any step that
            // throws stops the sequence and leaves the state as it was at that point.
            SQLiteCommand command1 = new SQLiteCommand(sql_1, dbConnection);
            using (command1)
            {
                command1.ExecuteNonQuery();
            }
            SQLiteCommand command2 = new SQLiteCommand(sql_2, dbConnection);
            using (command2)
            {
                command2.ExecuteNonQuery();
            }

            SQLiteCommand command3 = new SQLiteCommand(sql_3, dbConnection);
            using (command3)
            {
                command3.ExecuteNonQuery();
            }

            // Table_Add recreates the table with the kept columns, each declared text. Its
            // failures arrive as exceptions through Error_Show and are caught here only to set
            // success to false, and the remaining steps still run.
            try
            {
                success = Table_Add(tablename, keepColumns.ToArray());
            }
            catch
            {
                success = false;
            }

            SQLiteCommand command4 = new SQLiteCommand(sql_4, dbConnection);
            using (command4)
            {
                command4.ExecuteNonQuery();
            }

            SQLiteCommand command5 = new SQLiteCommand(sql_5, dbConnection);
            using (command5)
            {
                command5.ExecuteNonQuery();
            }
            return success;
        }
    }
}
