/*
 * Converts a multi-segment motion program between a fixed 512-word ushort table and a 64-row
 * DataGridView editor, in both directions. LoadMCData walks the word table, looks up each code in
 * the static CmdList, unpacks its operand words into grid columns 2 to 4, then calls MCdataUpdate
 * to number paragraphs and lock or unlock operand cells. InverseAnalysis goes the other way: it
 * maps each row's command text back to a code, checks operands against MBList ranges found through
 * GetMulitRelevantAddress and GetAddressRange, and packs them into words, stopping at the first
 * empty row. FunctionalExplanation turns one row's bit-packed operands into readable text in
 * column 4. Nothing here adds to CmdList or MBList, so every lookup depends on what they already
 * hold, and the word count per command must match between loading and saving.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SQLite;
using System.Drawing;
using static HelperDLL.StructHelper;

namespace HelperDLL
{
    /// <summary>
    /// Grid column layout used throughout: 0 is the paragraph number, 1 the command text, 2 and 3
    /// the two operands, 4 the function or explanation text, and 5 is cleared on load.
    /// </summary>
    public class MultiControl
    {
        /// <summary>
        /// Shared by every instance because it is static. LoadMCData searches it by numeric code,
        /// and InverseAnalysis searches it by Chinese or English text depending on languages.
        /// </summary>
        public static List<StructHelper.CmdTable> CmdList = new List<StructHelper.CmdTable>();  //指令表
        /// <summary>
        /// Also static. GetAddressRange searches it by addr to read the Min and Max allowed for a
        /// register.
        /// </summary>
        public static List<StructHelper.MBTable> MBList = new List<StructHelper.MBTable>();     //寄存器表

        /// <summary>
        /// 0 makes LoadMCData show cmdstring and InverseAnalysis match on cmdstring; any other
        /// value uses cmdstring_en, and it also picks the language of the error message box.
        /// </summary>
        public int languages = 0; //0中文，1英文
        /// <summary>
        /// Row count of the editor. LoadMCData stops decoding after this many rows, and LoadMC
        /// compares against it to skip rebuilding.
        /// </summary>
        private int Multimaxcount = 64;

        /*状态1、恢复单元格背景到最初颜色；2、检测段落，添加序号；3、界面转换*/
        public void MCdataUpdate(DataGridView DGV)
        {
            // state starts at 0 and becomes 1 at the first row with an empty command cell, so
            // every row after that gap is treated as outside the program. i is the paragraph
            // number written to column 0.
            int state = 0;//0：找到第一行；1：找到第一个空行
            int i = 0;
            for (int j = 0; j < DGV.Rows.Count; j++)
            {
                // Non-empty command while still inside the program: number the row and set which
                // operand cells may be edited, based on how many operands the command takes.
                if (((DGV.Rows[j].Cells[1].Value != null) && (DGV.Rows[j].Cells[1].Value.ToString() != "")) && (state == 0))
                {
                    string cmdstring = DGV.Rows[j].Cells[1].Value.ToString();
                    // The number is written before i is bumped, so a Program end row keeps the
                    // number of the paragraph it closes. Example: rows A, B, Program end, C are
                    // numbered 0, 0, 0, 1.
                    DGV.Rows[j].Cells[0].Value = i.ToString();
                    if (DGV.Rows[j].Cells[1].Value.ToString() == "段落结束" || DGV.Rows[j].Cells[1].Value.ToString() == "Program end") i++;

                    //还原颜色
                    Color cl;

                    // Commands with two operands: both cells become editable, a Yellow background
                    // is left as is while any other color is reset to White, and an empty value is
                    // filled with "0" so later parsing sees a number.
                    if ((cmdstring == "循环跳转") || (cmdstring == "Loop and jump") ||
                        (cmdstring == "延时跳转") || (cmdstring == "Delay and jump") ||
                        (cmdstring == "读写参数") || (cmdstring == "SAP") ||
                        (cmdstring == "条件选择") || (cmdstring == "COMP") ||
                        (cmdstring == "跳转") || (cmdstring == "JC") ||
                        (cmdstring == "计算") || (cmdstring == "CALC") ||
                        (cmdstring == "定位运行") || (cmdstring == "PP_T") ||
                        (cmdstring == "速度运行") || (cmdstring == "PV_T") ||
                        (cmdstring == "回原点") || (cmdstring == "HM_T") ||
                        (cmdstring == "设置位置") || (cmdstring == "SETXY_T") ||
                        (cmdstring == "延时等待") || (cmdstring == "WAIT_T"))
                    {
                        DGV.Rows[j].Cells[2].ReadOnly = false;
                        cl = DGV.Rows[j].Cells[2].Style.BackColor;
                        DGV.Rows[j].Cells[2].Style.BackColor = (cl == Color.Yellow) ? cl : Color.White; //非ERROR
                        if (DGV.Rows[j].Cells[2].Value == null) DGV.Rows[j].Cells[2].Value = "0";

                        DGV.Rows[j].Cells[3].ReadOnly = false;
                        cl = DGV.Rows[j].Cells[3].Style.BackColor;
                        DGV.Rows[j].Cells[3].Style.BackColor = (cl == Color.Yellow) ? cl : Color.White; //非ERROR
                        if (DGV.Rows[j].Cells[3].Value == null) DGV.Rows[j].Cells[3].Value = "0";

                    }
                    else if ((cmdstring == "减速停止") || (cmdstring == "Stop") ||
                             (cmdstring == "紧急停止") || (cmdstring == "E-Stop") ||
                             (cmdstring == "段落结束") || (cmdstring == "Program end"))
                    {
                        // Commands with no operands (Stop, E-Stop, Program end): both operand
                        // cells are locked, greyed out and cleared, so InverseAnalysis never reads
                        // operands for them.
                        DGV.Rows[j].Cells[2].ReadOnly = true; DGV.Rows[j].Cells[2].Style.BackColor = Color.LightGray; DGV.Rows[j].Cells[2].Value = null;
                        DGV.Rows[j].Cells[3].ReadOnly = true; DGV.Rows[j].Cells[3].Style.BackColor = Color.LightGray; DGV.Rows[j].Cells[3].Value = null;
                    }
                    else
                    {
                        // Any other command takes one operand: column 2 is opened up as in the
                        // two-operand case, while column 3 is locked, greyed and cleared.
                        DGV.Rows[j].Cells[2].ReadOnly = false;
                        cl = DGV.Rows[j].Cells[2].Style.BackColor;
                        DGV.Rows[j].Cells[2].Style.BackColor = (cl == Color.Yellow) ? cl : Color.White; //非ERROR
                        if (DGV.Rows[j].Cells[2].Value == null) DGV.Rows[j].Cells[2].Value = "0";

                        DGV.Rows[j].Cells[3].ReadOnly = true; DGV.Rows[j].Cells[3].Style.BackColor = Color.LightGray; DGV.Rows[j].Cells[3].Value = null;
                    }
                }
                else if (((DGV.Rows[j].Cells[1].Value == null) || (DGV.Rows[j].Cells[1].Value.ToString() == "")))
                {
                    // An empty command cell locks both operand cells. Setting state to 1 here
                    // sends every later non-empty row to the last branch, which only blanks its
                    // paragraph number.
                    DGV.Rows[j].Cells[2].ReadOnly = true; DGV.Rows[j].Cells[2].Style.BackColor = Color.LightGray; DGV.Rows[j].Cells[2].Value = null;
                    DGV.Rows[j].Cells[3].ReadOnly = true; DGV.Rows[j].Cells[3].Style.BackColor = Color.LightGray; DGV.Rows[j].Cells[3].Value = null;
                    state = 1;
                }
                else
                {
                    // This branch is reached only after the empty-row branch above has set state
                    // to 1, so it never sets state itself.
                    DGV.Rows[j].Cells[0].Value = "";
                }
            }
        }
        /* 导入下位机过来的数据表 convert 0->0 */
        public void LoadMCData(ushort[] MultiControlData, DataGridView DGV)
        {
            // Always rebuilds the grid, unlike LoadMC, because old content must be dropped before
            // a new table is shown. Each row starts with its operand cells locked and grey, and
            // MCdataUpdate at the end unlocks the ones the loaded commands need.
            DGV.Rows.Clear();
            DGV.Rows.Add(Multimaxcount);
            for (int i = 0; i < DGV.Rows.Count; i++)
            {
                // The header shows the 0-based row index, which is separate from the paragraph
                // number kept in column 0.
                DGV.Rows[i].HeaderCell.Value = i.ToString();

                DGV.Rows[i].Cells[0].ReadOnly = true;

                DGV.Rows[i].Cells[2].ReadOnly = true;
                DGV.Rows[i].Cells[2].Style.BackColor = Color.LightGray;

                DGV.Rows[i].Cells[3].ReadOnly = true;
                DGV.Rows[i].Cells[3].Style.BackColor = Color.LightGray;

                DGV.Rows[i].Cells[4].Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
                DGV.Rows[i].Cells[5].Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            }

            // j is the next grid row to fill, readindex the next word to read, count the paragraph
            // number written to column 0, and addspace marks that the current row ends a
            // paragraph.
            int j = 0;//行数
            int readindex = 0;
            int count = 0;
            int addspace = 0;
            // Decoding stops when 512 words have been read, when all 64 rows are filled, or when a
            // zero code is read.
            while(readindex< 512 && j< Multimaxcount)
            {
                string functionString = null;
                string setString = null;
                string getString = null;
                string cmdstr = null;
                ushort cmdcode;
                int pos;
                StructHelper.CmdTable cmdpattern;

                cmdcode = MultiControlData[readindex++];
                // A zero code ends the program; InverseAnalysis writes one 0 word after the last
                // row it saves, so a saved table loads back to the same length.
                if (cmdcode == 0) break;

                // The code is looked up numerically, and the display text is then taken from the
                // column for the current language.
                pos = CmdList.FindIndex(M => M.code == cmdcode);
                cmdpattern = CmdList[pos];
                cmdstr = (languages == 0) ? cmdpattern.cmdstring : cmdpattern.cmdstring_en;

                // These five commands carry one 32-bit value stored as two words, low word first.
                if ((cmdstr == "绝对位置") || (cmdstr == "Absolute run") ||
                    (cmdstr == "相对位置") || (cmdstr == "Relative run") ||
                    (cmdstr == "设定位置") || (cmdstr == "Set position") ||
                    (cmdstr == "原点偏移量") || (cmdstr == "Set HM offset") ||
                    (cmdstr == "到位脉冲宽度") || (cmdstr == "Set in-position range"))
                {
                    int cmdnum = MultiControlData[readindex++];
                    // The high word is shifted inside an int, so a high word of 0x8000 or more
                    // makes the value negative. Example: words 0x0010, 0x0001 give 16 + 65536 =
                    // 65552, and words 0xFFFF, 0xFFFF give 65535 - 65536 = -1.
                    cmdnum += (MultiControlData[readindex++] << 16);
                    setString = cmdnum.ToString();
                }
                else if ((cmdstr == "延时跳转") || (cmdstr == "Delay and jump"))
                {
                    // Delay and jump uses two words: the first goes to column 2, and the second is
                    // split so its low byte goes to column 3 and its high byte to column 4.
                    // Example: 0x0305 gives "5" in column 3 and "3" in column 4, matching how
                    // InverseAnalysis packs it.
                    setString = MultiControlData[readindex++].ToString();
                    int t= MultiControlData[readindex++];
                    getString = (t & 0x00FF).ToString();
                    functionString = ((t >> 8) & 0x00FF).ToString();
                }
                else if ((cmdstr == "循环跳转") || (cmdstr == "Loop and jump"))
                {
                    // Loop and jump shows only the low byte of its first word, while the second
                    // word is shown in full.
                    setString = (MultiControlData[readindex++] & 0x00FF).ToString();
                    getString = MultiControlData[readindex++].ToString();
                }
                else if ((cmdstr == "跳转") || (cmdstr == "JC"))
                {
                    // JC packs both operands into one word, with the high byte in column 2 and the
                    // low byte in column 3. Example: 0x1A05 gives "26" and "5".
                    int t= MultiControlData[readindex++];
                    setString = ((t >> 8) & 0x00FF).ToString();
                    getString = (t & 0x00FF).ToString();
                }
                else if ((cmdstr == "段落结束") || (cmdstr == "Program end"))addspace = 1;
                else if ((cmdstr == "减速停止") || (cmdstr == "Stop") ||
                        (cmdstr == "紧急停止") || (cmdstr == "E-Stop"))
                { /*不做操作*/ }
                else if ((cmdstr == "定速运行") || (cmdstr == "Velocity run"))
                {
                    // The single word is reinterpreted as signed 16-bit, so 0xFFFF shows as -1,
                    // the reverse of the cast InverseAnalysis uses when saving.
                    short cmdnum = (short)MultiControlData[readindex++];
                    setString = cmdnum.ToString();
                }
                else if ((cmdstr == "读写参数") || (cmdstr == "SAP") ||
                        (cmdstr == "条件选择") || (cmdstr == "COMP") ||
                        (cmdstr == "计算") || (cmdstr == "CALC") ||
                        (cmdstr == "定位运行") || (cmdstr == "PP_T") ||
                        (cmdstr == "设置位置") || (cmdstr == "SETXY_T") ||
                        (cmdstr == "延时等待") || (cmdstr == "WAIT_T"))
                {
                    // These commands take three words: a selector word shown unsigned in column 2,
                    // then a 32-bit value, low word first, in column 3.
                    setString = MultiControlData[readindex++].ToString();

                    int cmdnum = MultiControlData[readindex++];
                    cmdnum += (MultiControlData[readindex++] << 16);
                    getString = cmdnum.ToString();
                }
                else if ((cmdstr == "速度运行") || (cmdstr == "PV_T") ||
                         (cmdstr == "回原点") || (cmdstr == "HM_T"))
                {
                    // Two words: a selector in column 2, then a signed 16-bit value in column 3.
                    setString = MultiControlData[readindex++].ToString();

                    short cmdnum = (short)MultiControlData[readindex++];
                    getString = cmdnum.ToString();
                }
                else
                {
                    // Any command not named above consumes exactly one operand word. Stop and
                    // E-Stop consume none, so any mismatch with the word count InverseAnalysis
                    // writes shifts every later code.
                    setString = MultiControlData[readindex++].ToString();
                }

                // cmdstr is null only when the matched table entry has no text for the current
                // language; decoding then stops at that row.
                if (cmdstr != null)
                {
                    // count is written before it is incremented, so a Program end row keeps its
                    // own paragraph number and the row after it gets the next number.
                    DGV.Rows[j].Cells[0].Value = count.ToString();
                    if (addspace == 1)
                    {
                        addspace = 0;
                        count++;
                    }
                    DGV.Rows[j].Cells[1].Value = cmdstr;
                    DGV.Rows[j].Cells[2].Value = setString;
                    DGV.Rows[j].Cells[3].Value = getString;
                    DGV.Rows[j].Cells[4].Value = functionString;
                    // Column 5 is cleared on every filled row, so nothing from a previous load
                    // remains in it.
                    DGV.Rows[j].Cells[5].Value = null;
                    j++;
                }
                else break;
            }

            // Sets the operand cell states and rewrites the paragraph numbers from the rows just
            // filled.
            MCdataUpdate(DGV);
        }
        /*用指令读取对应的字库中的相关地址 */
        public static ushort GetMulitRelevantAddress(string CommandString)
        {
            // Maps command text in either language to the register address whose MBList range
            // bounds that command's value. Several commands share an address; for example the
            // three position commands share one, and Velocity run and PV_T share another. Anything
            // unlisted keeps 0, which GetAddressRange turns into null, meaning no range check.
            ushort Address = 0x0000;

            if ((CommandString == "绝对位置") || (CommandString == "相对位置") || (CommandString == "设定位置") ||
                (CommandString == "Absolute run") || (CommandString == "Relative run") || (CommandString == "Set position")) Address = 0x0139;
            else if ((CommandString == "原点偏移量") || (CommandString == "Set HM offset")) Address = 0x0137;
            else if ((CommandString == "到位脉冲宽度") || (CommandString == "Set in-position range")) Address = 0x013b;

            else if ((CommandString == "设置启动速度") || (CommandString == "Set start velocity")) Address = 0x012d;
            else if ((CommandString == "设置停止速度") || (CommandString == "Set stop velocity")) Address = 0x012e;

            else if ((CommandString == "设置位置速度") || (CommandString == "Set pos.velocity")) Address = 0x0132;
            else if ((CommandString == "定速运行") || (CommandString == "Velocity run") ||
                     (CommandString == "速度运行") || (CommandString == "PV_T")) Address = 0x0133;

            else if ((CommandString == "设置加速度") || (CommandString == "Set acceleration")) Address = 0x012f;
            else if ((CommandString == "设置减速度") || (CommandString == "Set deceleration")) Address = 0x0130;

            else if ((CommandString == "正向推力设定") || (CommandString == "Set forward torque") ||
                     (CommandString == "反向推力设定") || (CommandString == "Set backward torque") ||
                     (CommandString == "推力设定") || (CommandString == "Target torque")) Address = 0x011b;

            else if ((CommandString == "设定控制模式") || (CommandString == "Set control mode")) Address = 0x0128;
            else if ((CommandString == "返回原点") || (CommandString == "Homing run")) Address = 0x0131;
            else if ((CommandString == "回原点速度") || (CommandString == "Set HM.approach velocity")) Address = 0x0135;
            else if ((CommandString == "原点接近速度") || (CommandString == "Set HM.creep velocity")) Address = 0x0136;
            else if ((CommandString == "通用端口输出") || (CommandString == "Set controllable output")) Address = 0x01ae;

            // Returns 0 for any command that has no bounded register, including the flow-control
            // commands.
            return Address;
        }

        /*保存数据表*/
        public List<Object> InverseAnalysis(DataGridView DGV)
        {
            // On success returns a two-item list holding the ushort[512] table and the count of
            // words used. Returns null after selecting the first bad row and showing a message.
            List<Object> state_size = new List<object>();
            // The table always has 512 words, whatever the row count; unused words stay 0.
            ushort[] data = new ushort[512];//数据表长度固定512

            //交换用
            ushort htemp_0 = 0;
            // htemp_0 to htemp_2 are scratch words for packing operands. They are declared outside
            // the loop, so their values remain from one row to the next.
            ushort htemp_1 = 0;
            ushort htemp_2 = 0;

            int nDigNum;
            // Set to 1 by any parse failure or range violation and checked once at the end of each
            // row.
            int nErrRow = 0;
            // Counts the words written so far, including the terminating 0; it is returned as the
            // table size.
            int indexdata = 0; //指向data数据

            for (int i = 0; i < DGV.Rows.Count; i++)
            {
                string funcmd;
                ushort cmdnum = 0;
                // A missing command value counts as the end of the program.
                if (DGV.Rows[i].Cells[1].Value == null)
                {
                    funcmd = null;
                }
                else
                {
                    funcmd = DGV.Rows[i].Cells[1].Value.ToString();
                    int pos;
                    StructHelper.CmdTable cmdpattern;
                    // Text is matched against the column for the current language, so a grid
                    // filled in one language must be saved with the same language setting.
                    if (languages == 0)
                    {
                        pos = CmdList.FindIndex(M => M.cmdstring == funcmd);
                        cmdpattern = CmdList[pos];
                    }
                    else
                    {
                        pos = CmdList.FindIndex(M => M.cmdstring_en == funcmd);
                        cmdpattern = CmdList[pos];
                    }
                    cmdnum = cmdpattern.code;
                }


                // The first empty row writes a single 0 word, counts it and ends the loop, so rows
                // after a gap are never saved.
                if (funcmd == null)
                {
                    data[indexdata] = 0;
                    indexdata++;
                    break;
                }

                // range is null when the command has no register address or when MBList has no
                // entry for it, and each range check below is then skipped.
                ushort memAddress = GetMulitRelevantAddress(funcmd);
                long[] range = GetAddressRange(memAddress);
                // Saved as a 32-bit value split low word first. Example: 100000 gives 0x86A0,
                // 0x0001, and -1 gives 0xFFFF, 0xFFFF.
                if ((funcmd == "绝对位置") || (funcmd == "相对位置") || (funcmd == "设定位置") || (funcmd == "Absolute run") || (funcmd == "Relative run") || (funcmd == "Set position") ||
                    (funcmd == "原点偏移量") || (funcmd == "Set HM offset") || (funcmd == "到位脉冲宽度") || (funcmd == "Set in-position range"))
                {
                    string CmdValue = DGV.Rows[i].Cells[2].Value.ToString();
                    int nVal;
                    // Text that is not a valid Int32 flags the row and falls back to 0, so the
                    // packing below still runs before the error return.
                    try { nVal = System.Convert.ToInt32(CmdValue); }
                    catch
                    {
                        nErrRow = 1; nVal = 0;
                    }
                    if (range != null) if (nVal < range[0] || nVal > range[1]) nErrRow = 1;
                    data[indexdata] = cmdnum; indexdata++;
                    htemp_0 = (ushort)(nVal & 0xFFFF);
                    htemp_1 = (ushort)(nVal >> 16 & 0xFFFF);

                    data[indexdata] = htemp_0; indexdata++;
                    data[indexdata] = htemp_1; indexdata++;
                }
                else if ((funcmd == "定速运行") || (funcmd == "Velocity run"))
                {
                    string CmdValue = DGV.Rows[i].Cells[2].Value.ToString();
                    short nVal;
                    try
                    {
                        // ToInt16 throws for text outside -32768..32767; that is caught the same
                        // way as a format error. The range check runs inside the try and only when
                        // the parse succeeds.
                        nVal = System.Convert.ToInt16(CmdValue);
                        if (range != null) if (nVal < range[0] || nVal > range[1]) nErrRow = 1;
                    }
                    catch
                    {
                        nErrRow = 1; nVal = 0;
                    }
                    data[indexdata] = cmdnum; indexdata++;
                    // The cast keeps the two's complement bits, so -1 is stored as 0xFFFF, which
                    // LoadMCData reads back through its short cast.
                    htemp_0 = (ushort)nVal;

                    data[indexdata] = htemp_0; indexdata++;
                }
                else if ((funcmd == "返回原点") || (funcmd == "Homing run"))
                {
                    // Homing run is packed exactly like Velocity run: one signed 16-bit word
                    // checked against its own register range.
                    string CmdValue = DGV.Rows[i].Cells[2].Value.ToString();
                    short nVal;
                    try
                    {
                        nVal = System.Convert.ToInt16(CmdValue);
                        if (range != null) if (nVal < range[0] || nVal > range[1]) nErrRow = 1;
                    }
                    catch
                    {
                        nErrRow = 1; nVal = 0;
                    }
                    data[indexdata] = cmdnum; indexdata++;
                    htemp_0 = (ushort)nVal;

                    data[indexdata] = htemp_0; indexdata++;
                }
                else if ((funcmd == "设置启动速度") || (funcmd == "Set start velocity") ||
                         (funcmd == "设置停止速度") || (funcmd == "Set stop velocity") ||
                         (funcmd == "设置位置速度") || (funcmd == "Set pos.velocity") ||
                         (funcmd == "回原点速度") || (funcmd == "Set HM.approach velocity") ||
                         (funcmd == "原点接近速度") || (funcmd == "Set HM.creep velocity"))
                {
                    // The velocity setters take one unsigned word. Negative text makes ToUInt16
                    // throw, which flags the row.
                    string CmdValue = DGV.Rows[i].Cells[2].Value.ToString();
                    ushort nVal;
                    try
                    {
                        nVal = System.Convert.ToUInt16(CmdValue);
                        if (range != null) if (nVal < range[0] || nVal > range[1]) nErrRow = 1;
                    }
                    catch
                    {
                        nErrRow = 1; nVal = 0;
                    }

                    data[indexdata] = cmdnum; indexdata++;
                    htemp_0 = nVal;

                    data[indexdata] = htemp_0; indexdata++;
                }
                else if ((funcmd == "正向推力设定") || (funcmd == "Set forward torque") ||
                         (funcmd == "反向推力设定") || (funcmd == "Set backward torque"))
                {
                    // Forward and backward torque are each one unsigned word, checked against the
                    // range they share with Target torque.
                    string CmdValue = DGV.Rows[i].Cells[2].Value.ToString();
                    ushort nVal;
                    try
                    {
                        nVal = System.Convert.ToUInt16(CmdValue);
                        if (range != null) if (nVal < range[0] || nVal > range[1]) nErrRow = 1;
                    }
                    catch
                    {
                        nErrRow = 1; nVal = 0;
                    }

                    data[indexdata] = cmdnum; indexdata++;
                    htemp_0 = nVal;

                    data[indexdata] = htemp_0; indexdata++;
                }

                else if ((funcmd == "设定控制模式") || (funcmd == "Set control mode"))
                {
                    // Control mode is one unsigned word, bounded by its register range.
                    string CmdValue = DGV.Rows[i].Cells[2].Value.ToString();
                    ushort nVal;
                    try
                    {
                        nVal = System.Convert.ToUInt16(CmdValue);
                        if (range != null) if (nVal < range[0] || nVal > range[1]) nErrRow = 1;
                    }
                    catch
                    {
                        nErrRow = 1; nVal = 0;
                    }

                    data[indexdata] = cmdnum; indexdata++;
                    htemp_0 = nVal;

                    data[indexdata] = htemp_0; indexdata++;
                }

                else if ((funcmd == "设置加速度") || (funcmd == "Set acceleration") ||
                         (funcmd == "设置减速度") || (funcmd == "Set deceleration"))
                {
                    // Acceleration and deceleration are each one unsigned word, bounded by their
                    // own register ranges.
                    string CmdValue = DGV.Rows[i].Cells[2].Value.ToString();
                    ushort nVal;
                    try
                    {
                        nVal = System.Convert.ToUInt16(CmdValue);
                        if (range != null) if (nVal < range[0] || nVal > range[1]) nErrRow = 1;
                    }
                    catch
                    {
                        nErrRow = 1; nVal = 0;
                    }

                    data[indexdata] = cmdnum; indexdata++;
                    htemp_0 = nVal;

                    data[indexdata] = htemp_0; indexdata++;
                }
                else if ((funcmd == "延时跳转") || (funcmd == "Delay and jump"))
                {
                    // Delay and jump is the only command whose saved words also use column 4;
                    // LoadMCData fills that column from the high byte of the second word.
                    string src = DGV.Rows[i].Cells[2].Value.ToString();
                    string dest = DGV.Rows[i].Cells[3].Value.ToString();
                    string store = DGV.Rows[i].Cells[4].Value.ToString();
                    try
                    {
                        htemp_0 = System.Convert.ToUInt16(src);
                        htemp_1 = System.Convert.ToUInt16(dest);
                        // The jump target must be at most 64 or exactly 0xFF; any other value
                        // above 64 flags the row.
                        if (htemp_1 > 64 && htemp_1!= 0xFF) nErrRow = 1;
                        htemp_2 = System.Convert.ToUInt16(store);
                    }
                    catch
                    {
                        nErrRow = 1;
                        htemp_2 = htemp_1 = htemp_0 = 0;
                    }
                    data[indexdata] = cmdnum; indexdata++;
                    // Only the low byte of each value is kept: store goes in the high byte and
                    // dest in the low byte. Example: dest 5 and store 3 give 0x0305.
                    int temp= (htemp_2 & 0xff) << 8 | (htemp_1 & 0xff);
                    data[indexdata] = htemp_0; indexdata++;
                    data[indexdata] = (ushort)(temp & 0xFFFF); indexdata++;
                }
                else if ((funcmd == "循环跳转") || (funcmd == "Loop and jump"))
                {
                    string src = DGV.Rows[i].Cells[2].Value.ToString();
                    string dest = DGV.Rows[i].Cells[3].Value.ToString();
                    try
                    {
                        htemp_0 = System.Convert.ToUInt16(src);
                        // The first operand of Loop and jump must be at most 64.
                        if (htemp_0 > 64) nErrRow = 1;
                        htemp_1 = System.Convert.ToUInt16(dest);
                    }
                    catch
                    {
                        nErrRow = 1;
                        htemp_2 = htemp_1 = htemp_0 = 0;
                    }
                    // Three words: the code, then the two operands unchanged.
                    data[indexdata] = cmdnum; indexdata++;
                    data[indexdata] = htemp_0; indexdata++;
                    data[indexdata] = htemp_1; indexdata++;
                }
                else if ((funcmd == "通用端口输出") || (funcmd == "Set controllable output"))
                {
                    string CmdValue = DGV.Rows[i].Cells[2].Value.ToString();
                    int nVal;
                    try
                    {
                        // Parsed as unsigned 16-bit, then widened to int for the range comparison
                        // and cast back when stored.
                        nVal = System.Convert.ToUInt16(CmdValue);
                        if (range != null) if (nVal < range[0] || nVal > range[1]) nErrRow = 1;
                    }
                    catch
                    {
                        nErrRow = 1; nVal = 0;
                    }
                    data[indexdata] = cmdnum; indexdata++;
                    htemp_0 = (ushort)nVal;

                    data[indexdata] = htemp_0; indexdata++;
                }
                else if ((funcmd == "减速停止") || (funcmd == "Stop") ||
                         (funcmd == "紧急停止") || (funcmd == "E-Stop") ||
                         (funcmd == "段落结束") || (funcmd == "Program end"))
                {
                    // Commands with no operands write only their code word, which matches
                    // LoadMCData reading nothing more for them.
                    data[indexdata] = cmdnum; indexdata++;
                }
                else if ((funcmd == "读写参数") || (funcmd == "SAP") ||
                        (funcmd == "条件选择") || (funcmd == "COMP") ||
                        (funcmd == "计算") || (funcmd == "CALC") ||
                        (funcmd == "定位运行") || (funcmd == "PP_T") ||
                        (funcmd == "设置位置") || (funcmd == "SETXY_T") ||
                        (funcmd == "延时等待") || (funcmd == "WAIT_T"))
                {
                    string src = DGV.Rows[i].Cells[2].Value.ToString();
                    string dest = DGV.Rows[i].Cells[3].Value.ToString();
                    try
                    {
                        // A selector word parsed as unsigned, followed by a 32-bit value split low
                        // word first; no register range is applied to these commands.
                        htemp_0 = System.Convert.ToUInt16(src);
                        nDigNum = System.Convert.ToInt32(dest);
                    }
                    catch
                    {
                        nErrRow = 1; nDigNum = 0;
                    }
                    data[indexdata] = cmdnum; indexdata++;
                    data[indexdata] = htemp_0; indexdata++;
                    htemp_0 = (ushort)(nDigNum & 0xFFFF);
                    htemp_1 = (ushort)(nDigNum >> 16 & 0xFFFF);
                    data[indexdata] = htemp_0; indexdata++;
                    data[indexdata] = htemp_1; indexdata++;
                }
                else if ((funcmd == "跳转") || (funcmd == "JC"))
                {
                    string src = DGV.Rows[i].Cells[2].Value.ToString();
                    string dest = DGV.Rows[i].Cells[3].Value.ToString();
                    try
                    {
                        // Both operands are parsed as signed 16-bit and combined as (src << 8) |
                        // dest into one word. Example: src 26 and dest 5 give 0x1A05.
                        htemp_0 = (ushort)System.Convert.ToInt16(src);
                        htemp_1 = (ushort)System.Convert.ToInt16(dest);
                        nDigNum = (htemp_1 | htemp_0 << 8);
                    }
                    catch
                    {
                        nErrRow = 1; nDigNum = 0;
                    }
                    data[indexdata] = cmdnum; indexdata++;
                    data[indexdata] = (ushort)(nDigNum & 0xFFFF); indexdata++;
                }
                else if ((funcmd == "速度运行") || (funcmd == "PV_T"))
                {
                    string src = DGV.Rows[i].Cells[2].Value.ToString();
                    string dest = DGV.Rows[i].Cells[3].Value.ToString();
                    try
                    {
                        // Only the second operand is range-checked, against the register
                        // GetMulitRelevantAddress gives for PV_T, which is the same register as
                        // Velocity run.
                        htemp_0 = (ushort)System.Convert.ToInt16(src);
                        nDigNum = System.Convert.ToInt16(dest);
                        htemp_1 = (ushort)nDigNum;
                        if (range != null) if (nDigNum < range[0] || nDigNum > range[1]) nErrRow = 1;
                    }
                    catch
                    {
                        nErrRow = 1; nDigNum = 0;
                    }
                    data[indexdata] = cmdnum; indexdata++;
                    data[indexdata] = htemp_0; indexdata++;
                    data[indexdata] = htemp_1; indexdata++;
                }
                else if ((funcmd == "回原点") || (funcmd == "HM_T"))
                {
                    string src = DGV.Rows[i].Cells[2].Value.ToString();
                    string dest = DGV.Rows[i].Cells[3].Value.ToString();
                    try
                    {
                        htemp_0 = System.Convert.ToUInt16(src);
                        htemp_1 = (ushort)System.Convert.ToInt16(dest);
                        // The ranges are looked up by their Chinese names, so the check works
                        // whatever languages is set to. Only the low byte of the first operand is
                        // compared to the first range.
                        ushort memAddress0 = GetMulitRelevantAddress("返回原点");
                        ushort memAddress1 = GetMulitRelevantAddress("回原点速度");
                        long[] range0 = GetAddressRange(memAddress0);
                        long[] range1 = GetAddressRange(memAddress1);
                        if (range0 != null) if ((htemp_0 & 0xff) < range0[0] || (htemp_0 & 0xff) > range0[1]) nErrRow = 1;
                        if (range1 != null) if (htemp_1 < range1[0] || htemp_1 > range1[1]) nErrRow = 1;
                    }
                    catch
                    {
                        nErrRow = 1; nDigNum = 0;
                   }
                    data[indexdata] = cmdnum; indexdata++;
                    data[indexdata] = htemp_0; indexdata++;
                    data[indexdata] = htemp_1; indexdata++;
                }

                else
                {
                    // A command with no encoding rule writes a single 0 word, which LoadMCData
                    // will treat as the end of the program.
                    data[indexdata] = 0; indexdata++;
                }


                // The first bad row ends the save: that row is selected so it is visible, the wait
                // cursor is reset, and null is returned with no partial table.
                if (nErrRow == 1)//单元格异常
                {
                    DGV.ClearSelection();
                    DGV.Rows[i].Selected = true;
                    Cursor.Current = Cursors.Default;//光标恢复
                    if (languages == 0) MessageBox.Show("多段数据格式错误或超范围，请重新检查");
                    else MessageBox.Show("Multi-segment data is malformed or out of range, please recheck");
                    return null;
                }

            }
            // Item 0 is the word table and item 1 the word count; callers read them back by
            // position.
            state_size.Add(data); state_size.Add(indexdata);
            return state_size;
        }

        /*功能解析*/
        public void FunctionalExplanation(DataGridViewRow dgvr)
        {
            // Writes a readable form of the row's operands into column 4, or "ERROR" on a yellow
            // background when they fail to parse or are out of range.
            if (dgvr.Cells[1].Value == null)
            {
                dgvr.Cells[4].Value = "";
                return;
            }
            else
            {
                string cmd = dgvr.Cells[1].Value.ToString();
                // Rows missing an operand get blank text, except Stop and Program end, which take
                // no operands. E-Stop is not in that exception list, and MCdataUpdate clears its
                // operand cells, so E-Stop rows end up blank.
                if ((cmd != "减速停止") && (cmd != "Stop") && (cmd != "段落结束") && (cmd != "Program end") && ((dgvr.Cells[2].Value == null) || (dgvr.Cells[3].Value == null)))
                {
                    dgvr.Cells[4].Value = "";
                    return;
                }
            }

            // state turns to 1 on any parse or range failure and is applied once at the end.
            int state = 0; //0正确，1错误
            string value = "";

            string strCmd = dgvr.Cells[1].Value.ToString();
            if ((strCmd == "读写参数") || (strCmd == "SAP"))
            {
                string Val1 = dgvr.Cells[2].Value.ToString();
                string Val2 = dgvr.Cells[3].Value.ToString();

                int nVal1;
                int nVal2;

                if (int.TryParse(Val1, out nVal1) == false || int.TryParse(Val2, out nVal2) == false) //判断可以转换
                {
                    state = 1; //ERROR
                }
                else
                {
                    // Operand 1 is bit-packed: bits 14-15 give the destination kind (1 renders as
                    // ACC[n], 2 as *n), bits 12-13 the source kind (0 is a plain number, 1 is ACC,
                    // 2 is *), and bits 0-11 the destination index. Example: 0x5003 with operand 2
                    // equal to 2 renders as "ACC[3] = ACC[2]".
                    int nVal1_1 = ((nVal1 >> 14) & 0x3);
                    int nVal2_1 = ((nVal1 >> 12) & 0x3);
                    int nVal1_2 = (nVal1 & 0xFFF);
                    // ACC indexes are limited to 0..4 for both the destination and the source, the
                    // destination kind must be 1 or 2, and the source kind must be 0 to 2.
                    if (((nVal1_1 == 1) && (nVal1_2 < 0 || nVal1_2 > 4)) || (nVal1_1 == 2) && (nVal1_2 < 0) || ((nVal2_1 == 1) && (nVal2 < 0 || nVal2 > 4)) || (nVal2_1 == 2) && (nVal2 < 0) || ((nVal1_1 < 1) || (nVal1_1 > 2)) || (nVal2_1 < 0) || (nVal2_1 > 2)) //计算限制范围
                    {
                        state = 1; //ERROR
                    }
                    else
                    {
                        value += ((nVal1_1 == 1) ?  "ACC[{1}]" : "*{1}");
                        value += " = ";
                        if (nVal2_1 == 0)
                        {
                            value += "{0}";
                        }
                        else if (nVal2_1 == 1)
                        {
                            value += "ACC[{0}]";
                        }
                        else
                        {
                            value += "*{0}";
                        }
                        // Argument {0} is operand 2 (the source) and {1} is the destination index
                        // taken from operand 1.
                        value = string.Format(value, nVal2, nVal1_2);
                    }
                }
            }
            else if ((strCmd == "条件选择") || (strCmd == "COMP"))
            {
                string Val1 = dgvr.Cells[2].Value.ToString();
                string Val2 = dgvr.Cells[3].Value.ToString();

                int nVal1;
                int nVal2;

                if (int.TryParse(Val1, out nVal1) == false || int.TryParse(Val2, out nVal2) == false) //判断可以转换
                {
                    state = 1; //ERROR
                }
                else
                {
                    // Uses the same bit layout and limits as SAP; only the joining text differs,
                    // so 0x5003 with 2 renders as "ACC[3] AND ACC[2]".
                    int nVal1_1 = ((nVal1 >> 14) & 0x3);
                    int nVal2_1 = ((nVal1 >> 12) & 0x3);
                    int nVal1_2 = (nVal1 & 0xFFF);
                    if (((nVal1_1 == 1) && (nVal1_2 < 0 || nVal1_2 > 4)) || (nVal1_1 == 2) && (nVal1_2 < 0) || ((nVal2_1 == 1) && (nVal2 < 0 || nVal2 > 4)) || (nVal2_1 == 2) && (nVal2 < 0) || ((nVal1_1 < 1) || (nVal1_1 > 2)) || (nVal2_1 < 0) || (nVal2_1 > 2))
                    {
                        state = 1; //ERROR
                    }
                    else
                    {
                        value += ((nVal1_1 == 1) ? "ACC[{1}]" : "*{1}");
                        value += " AND ";
                        if (nVal2_1 == 0)
                        {
                            value += "{0}";
                        }
                        else if (nVal2_1 == 1)
                        {
                            value += "ACC[{0}]";
                        }
                        else
                        {
                            value += "*{0}";
                        }
                        value = string.Format(value, nVal2, nVal1_2);
                    }
                }
            }
            else if ((strCmd == "跳转") || (strCmd == "JC"))
            {
                // Thirteen condition prefixes indexed by the low nibble of operand 1.
                string[] lm = new string[] { "ZE, ", "NZ, ", "EQ, ", "NE, ", "GT, ", "GE, ", "LT, ", "LE, ", "ETO, ", "INP, ", "INV, ", "HMOK, ", "" };

                string Val1 = dgvr.Cells[2].Value.ToString();
                string Val2 = dgvr.Cells[3].Value.ToString();

                int nVal1;
                int nVal2;

                if (int.TryParse(Val1, out nVal1) == false || int.TryParse(Val2, out nVal2) == false) //判断可以转换
                {
                    state = 1; //ERROR
                }
                else
                {
                    // The low 4 bits pick the condition name and bit 4 inverts the circle mark.
                    // Codes 0 to 12 are valid, code 12 maps to an empty prefix, and 13 to 15 are
                    // rejected.
                    int opc = (nVal1 & 0x0f);
                    int toneg = (nVal1 >> 4) & 0x01;
                    // Operand 2 is the jump target and must be between 0 and 63.
                    if (opc >= lm.Length || (nVal2 > 63 || nVal2 < 0))
                    {
                        state = 1; //ERROR
                    }
                    else
                    {
                        // Example: operand 1 = 2 and operand 2 = 5 give "EQ, JC-L5 ◯", and operand
                        // 1 = 0x12 gives "EQ, JC-L5 " with no circle.
                        value += lm[opc] + "JC-L{0} ";
                        value += ((toneg == 0) ? "◯" : "");
                        value = string.Format(value, nVal2);
                    }
                }
            }
            else if ((strCmd == "计算") || (strCmd == "CALC"))
            {
                string[] lm = new string[] { "+=", "-=", "*=", "/=", "%=", "&=", "|=", "^=", "~=" };

                string Val1 = dgvr.Cells[2].Value.ToString();
                string Val2 = dgvr.Cells[3].Value.ToString();

                int nVal1;
                int nVal2;

                if (int.TryParse(Val1, out nVal1) == false || int.TryParse(Val2, out nVal2) == false) //判断可以转换
                {
                    state = 1; //ERROR
                }
                else
                {
                    // Operand 1 packs the ACC number in bits 10-12 (0..4), the operand kind in
                    // bits 8-9 (0..2) and the operator index in bits 0-7 (0..8). Example: 0x0501
                    // with operand 2 equal to 3 renders as "ACC[1] -= ACC[3]".
                    int nAccNum = (nVal1 >> 10) & 0x07;//ACC寄存器变量编号
                    int cmdio8_9 = (nVal1 >> 8) & 0x03;//设置赋值类型
                    int cmdOption = nVal1 & 0xff;//寄存器选择
                    if (((nAccNum < 0) || (nAccNum > 4)) || ((cmdio8_9 < 0) || (cmdio8_9 > 2)) || (cmdOption < 0 || cmdOption >= lm.Length) || ((cmdio8_9 == 1) && (nVal2 < 0 || nVal2 > 4)) || ((cmdio8_9 == 2) && (nVal2 < 0)))
                    {
                        state = 1; //ERROR
                    }
                    else
                    {
                        value += "ACC[{0}] " + lm[cmdOption];
                        if (cmdio8_9 == 0)
                        {
                            value += " {1}";
                        }
                        else if (cmdio8_9 == 1)
                        {
                            value += " ACC[{1}]";
                        }
                        else
                        {
                            value += " *{1}";
                        }
                        value = string.Format(value, nAccNum, nVal2);
                    }
                }
            }
            else if ((strCmd == "定位运行") || (strCmd == "PP_T"))
            {
                string Val1 = dgvr.Cells[2].Value.ToString();
                string Val2 = dgvr.Cells[3].Value.ToString();

                int nVal1;
                int nVal2;

                if (int.TryParse(Val1, out nVal1) == false || int.TryParse(Val2, out nVal2) == false) //判断可以转换
                {
                    state = 1; //ERROR
                }
                else
                {
                    // Operand 1 packs a wait flag in bit 4 (0 adds the circle mark), ABS or INC in
                    // bits 2-3 (only 0 or 1 is accepted) and the operand kind in bits 0-1.
                    // Example: 4 with 1000 gives "INC, 1000, ◯".
                    int cmdio4 = (nVal1 >> 4 & 1);//等待完成标志
                    int cmdio2_3 = (nVal1 >> 2 & 3);//绝对相对赋值类型
                    int cmdio0_1 = nVal1 & 3;//设置赋值类型
                    if (((cmdio4 < 0) || (cmdio4 > 1)) || ((cmdio2_3 < 0) || (cmdio2_3 > 1)) || (cmdio0_1 < 0 || cmdio0_1 > 2) || ((cmdio0_1 == 1) && (nVal2 < 0 || nVal2 > 4)) || ((cmdio0_1 == 2) && (nVal2 < 0)))
                    {
                        state = 1; //ERROR
                    }
                    else
                    {
                        value += (cmdio2_3 == 0) ? "ABS" : "INC";
                        value += ",";
                        if (cmdio0_1 == 0)
                        {
                            value += " {0}";
                        }
                        else if (cmdio0_1 == 1)
                        {
                            value += " ACC[{0}]";
                        }
                        else
                        {
                            value += " *{0}";
                        }
                        value += (cmdio4 == 0) ? ", ◯" : "";
                        value = string.Format(value, nVal2);
                    }
                }
            }
            else if ((strCmd == "速度运行") || (strCmd == "PV_T"))
            {
                string Val1 = dgvr.Cells[2].Value.ToString();
                string Val2 = dgvr.Cells[3].Value.ToString();

                int nVal1;
                int nVal2;

                if (int.TryParse(Val1, out nVal1) == false || int.TryParse(Val2, out nVal2) == false) //判断可以转换
                {
                    state = 1; //ERROR
                }
                else
                {
                    // Operand 1 as a whole is the operand kind (0..2); a plain number in operand 2
                    // must lie within the Velocity run register range.
                    ushort VelocityAddress = GetMulitRelevantAddress("定速运行");
                    long[] VelocityRange = GetAddressRange(VelocityAddress);
                    int cmdio1 = nVal1;//设置赋值类型
                    if (((cmdio1 < 0) || (cmdio1 > 2)) || ((cmdio1 == 0) && (nVal2 < VelocityRange[0] || nVal2 > VelocityRange[1])) || ((cmdio1 == 1) && (nVal2 < 0 || nVal2 > 4)) || ((cmdio1 == 2) && (nVal2 < 0)))
                    {
                        state = 1; //ERROR
                    }
                    else
                    {
                        value += "VELO, ";
                        if (cmdio1 == 0)
                        {
                            value += "{0}";
                        }
                        else if (cmdio1 == 1)
                        {
                            value += "ACC[{0}]";
                        }
                        else
                        {
                            value += "*{0}";
                        }
                        value = string.Format(value, nVal2);
                    }
                }
            }
            else if ((strCmd == "回原点") || (strCmd == "HM_T"))
            {
                string Val1 = dgvr.Cells[2].Value.ToString();
                string Val2 = dgvr.Cells[3].Value.ToString();

                int nVal1;
                int nVal2;

                if (int.TryParse(Val1, out nVal1) == false || int.TryParse(Val2, out nVal2) == false) //判断可以转换
                {
                    state = 1; //ERROR
                }
                else
                {
                    ushort PositionAddress = GetMulitRelevantAddress("返回原点");
                    long[] PositionRange = GetAddressRange(PositionAddress);

                    // Operand 1 packs a wait flag in bit 12, the position kind in bits 10-11, the
                    // velocity kind in bits 8-9 and the position value in bits 0-7. Example:
                    // 0x0103 with operand 2 equal to 2 gives "HM = 3; VELO = ACC[2], ◯" if 3 lies
                    // in the Homing run range.
                    int cmdio1 = (nVal1 >> 12 & 1);//等待完成
                    int cmdio2 = (nVal1 >> 10 & 3);//设置位置赋值类型
                    int cmdio3 = (nVal1 >> 8 & 3);//设置速度赋值类型
                    int pos = (nVal1 & 0xff);
                    if (((cmdio1 < 0) || (cmdio1 > 1)) || ((cmdio2 < 0) || (cmdio2 > 2)) || (cmdio3 < 0 || cmdio3 > 2) || ((cmdio3 == 1) && (nVal2 < 0 || nVal2 > 4)) || ((cmdio2 == 0) && (pos < PositionRange[0] || pos > PositionRange[1])) || ((cmdio2 == 1) && (pos < 0 || pos > 4)) || ((cmdio2 == 2) && (pos < 0)))
                    {
                        state = 1; //ERROR
                    }
                    else
                    {
                        value += "HM = ";
                        if (cmdio2 == 0)
                        {
                            value += "{0}";
                        }
                        else if (cmdio2 == 1)
                        {
                            value += "ACC[{0}]";
                        }
                        else
                        {
                            value += "*{0}";
                        }
                        value += "; ";
                        value += "VELO = ";
                        if (cmdio3 == 0)
                        {
                            value += "{1}";
                        }
                        else if (cmdio3 == 1)
                        {
                            value += "ACC[{1}]";
                        }
                        else
                        {
                            value += "*{1}";
                        }
                        value += (cmdio1 == 0) ? ", ◯" : "";
                        value = string.Format(value, pos, nVal2);
                    }
                }
            }
            else if ((strCmd == "设置位置") || (strCmd == "SETXY_T"))
            {
                string Val1 = dgvr.Cells[2].Value.ToString();
                string Val2 = dgvr.Cells[3].Value.ToString();

                int nVal1;
                int nVal2;

                if (int.TryParse(Val1, out nVal1) == false || int.TryParse(Val2, out nVal2) == false) //判断可以转换
                {
                    state = 1; //ERROR
                }
                else
                {
                    // Only bits 0-1 of operand 1 are used, as the operand kind; the other bits are
                    // ignored.
                    int cmdio0_2 = nVal1 & 3;
                    if (((cmdio0_2 < 0) || (cmdio0_2 > 2)) || ((cmdio0_2 == 1) && (nVal2 < 0 || nVal2 > 4)) || ((cmdio0_2 == 2) && (nVal2 < 0)))
                    {
                        state = 1; //ERROR
                    }
                    else
                    {
                        value += "SP = ";
                        if (cmdio0_2 == 0)
                        {
                            value += "{0}";
                        }
                        else if (cmdio0_2 == 1)
                        {
                            value += "ACC[{0}]";
                        }
                        else
                        {
                            value += "*{0}";
                        }
                        value = string.Format(value, nVal2);
                    }
                }
            }
            else if ((strCmd == "延时等待") || (strCmd == "WAIT_T"))
            {
                string Val1 = dgvr.Cells[2].Value.ToString();
                string Val2 = dgvr.Cells[3].Value.ToString();

                int nVal1;
                int nVal2;

                if (int.TryParse(Val1, out nVal1) == false || int.TryParse(Val2, out nVal2) == false) //判断可以转换
                {
                    state = 1; //ERROR
                }
                else
                {
                    // Bit 2 is the wait flag and bits 0-1 the operand kind; operand 2 must be
                    // non-negative whatever the kind.
                    int cmdio2 = nVal1 >> 2 & 1;//等待完成
                    int cmdio0_1 = nVal1 & 3;
                    if (((cmdio2 < 0) || (cmdio2 > 1)) || ((cmdio0_1 < 0) || (cmdio0_1 > 2)) || ((cmdio0_1 == 1) && (nVal2 < 0 || nVal2 > 4)) || (nVal2 < 0))
                    {
                        state = 1; //ERROR
                    }
                    else
                    {
                        value += "DT = ";
                        if (cmdio0_1 == 0)
                        {
                            value += "{0}";
                        }
                        else if (cmdio0_1 == 1)
                        {
                            value += "ACC[{0}]";
                        }
                        else
                        {
                            value += "*{0}";
                        }
                        value += (cmdio2 == 0) ? ", ◯" : "";
                        value = string.Format(value, nVal2);
                    }
                }
            }
            else if ((strCmd == "延时跳转") || (strCmd == "Delay and jump"))
            {
                // 功能列存放该指令的功能字节，保留原值
                value += dgvr.Cells[4].Value;
            }
            else if ((strCmd == "减速停止") || (strCmd == "Stop"))
            {
                // Fixed text. Stop takes no operands, so nothing is formatted.
                value += "STOP";
            }
            else if ((strCmd == "段落结束") || (strCmd == "Program end"))
            {
                // Shown in English whatever languages is set to.
                value += "Program end";
            }

            // Any command not listed above, with state still 0, ends up with empty text on a white
            // background.
            if (state == 1)
            {
                value = "ERROR";
                dgvr.Cells[4].Value = value;
                dgvr.Cells[4].Style.BackColor = Color.Yellow;
            }
            else
            {
                dgvr.Cells[4].Value = value;
                dgvr.Cells[4].Style.BackColor = Color.White;
            }
        }

        /*载入多段控制界面*/
        public void LoadMC(DataGridView dgv)
        {
            // Returns early when the grid already has 64 rows, so text already entered is kept;
            // otherwise it builds 64 empty rows with their operand cells locked and grey, the same
            // setup LoadMCData uses.
            if (dgv.Rows.Count == Multimaxcount) return;

            dgv.Rows.Clear();
            dgv.Rows.Add(Multimaxcount);
            for (int i = 0; i < dgv.Rows.Count; i++)
            {
                dgv.Rows[i].HeaderCell.Value = i.ToString();

                dgv.Rows[i].Cells[0].ReadOnly = true;

                dgv.Rows[i].Cells[2].ReadOnly = true;
                dgv.Rows[i].Cells[2].Style.BackColor = Color.LightGray;

                dgv.Rows[i].Cells[3].ReadOnly = true;
                dgv.Rows[i].Cells[3].Style.BackColor = Color.LightGray;

                dgv.Rows[i].Cells[4].Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
                dgv.Rows[i].Cells[5].Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            }
        }

        /*获取地址的取值区间[min,max]*/
        public long[] GetAddressRange(ushort Address)
        {
            // A new two-item array is made on each call, so callers each get their own copy of the
            // bounds.
            StructHelper.MBTable M;
            long[] Range = new long[2];

            M = MBList.Find(m => m.addr == Address);

            // A matched entry with addr 0 yields null, so address 0 from GetMulitRelevantAddress
            // always means no range check.
            if (M.addr == 0)
                return null;
            Range[0] = M.Min;
            Range[1] = M.Max;
            return Range;
        }


    }
}
