namespace HelperDLL
{
    /// <summary>
    /// Plain data holder with no logic of its own. CmdTable, MBTable and StepDeviceInfo are value
    /// types, so assigning one copies every field; arrays and reference fields such as console stay
    /// shared between the copies. Changing a field on a copy taken from an array or list leaves the
    /// stored entry unchanged. A default instance has zero numbers, false flags and null strings,
    /// so readers should allow for a null cmdstring, cmdstring_en, console or CurrentDeviceName.
    /// </summary>
    public class StructHelper
    {
        /// <summary>
        ///     命令表
        /// </summary>
        public struct CmdTable
        {
            /// <summary>
            ///     命令代码
            /// </summary>
            public ushort code;

            /// <summary>
            ///     显示文本
            /// </summary>
            public string cmdstring;

            /// <summary>
            ///     显示文本(英文)
            /// </summary>
            public string cmdstring_en;
        }

        /// <summary>
        ///     Modbus表
        /// </summary>
        public struct MBTable
        {
            /// <summary>
            ///     显示项
            /// </summary>
            public object[] console;

            /// <summary>
            ///     参数地址
            /// </summary>
            public ushort addr;

            /// <summary>
            ///     参数长度
            /// </summary>
            public ushort length;

            /// <summary>
            ///     对应控件指针
            /// </summary>
            public ushort valueindex;

            /// <summary>
            ///     Disp显示类型
            /// </summary>
            public int Disptype;

            /// <summary>
            ///     Min
            /// </summary>
            public long Min;

            /// <summary>
            ///     Max
            /// </summary>
            public long Max;

            /// <summary>
            ///     默认的默认值
            /// </summary>
            public long Default;

            /// <summary>
            ///     符号类型
            /// </summary>
            public int sign;
        }

        /// <summary>
        ///     步机信息
        /// </summary>
        public struct StepDeviceInfo
        {
            /// <summary>
            ///     名称
            /// </summary>
            public string CurrentDeviceName;

            /// <summary>
            ///     代码
            /// </summary>
            public ushort CurrentDeviceCode;

            /// <summary>
            ///     地址
            /// </summary>
            public byte CurrentDeviceAddr;

            /// <summary>
            ///     编码器参数
            /// </summary>
            public bool Encoder_EN;
        }
    }
}
