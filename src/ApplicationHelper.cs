/*
 * Provides helpers for a WinForms application: a check for the Administrators role, a window title
 * built from assembly metadata, a ComboBox drop-down width fitter, and read/write access to
 * appSettings in the executable's config file. Read_keyValue and Write_keyValue work as a pair: a
 * missing or empty key is written back as "0" and "0" is returned, so the key exists after any
 * read. Write_keyValue reopens the config file on every call, saves the changes and refreshes the
 * cached section. Most methods rethrow errors as a plain Exception with a Chinese message prefix.
 */
using System;
using System.Security.Principal;
using System.Reflection;  //应用版本
using System.Diagnostics; //应用版本
using System.Windows.Forms;  //加载窗口
using System.Drawing;
using System.Data.SQLite;
using System.Configuration;
using System.Security.Cryptography;

namespace HelperDLL
{
    /// <summary>
    /// 应用程序助手类，提供各种便捷的应用程序功能
    /// </summary>
    public  class ApplicationHelper
    {
        #region "--检查是否以管理员运行"
         public static bool IsRunningAsAdministrator()
        {
            try
            {
                // Checks the identity of the current process; the result is true only when that
                // identity is in the built-in Administrators role.
                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                return  principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (Exception ex)
            {
                // The original exception type is lost; only its message is kept in the new text.
                throw new Exception("获取权限出错: " + ex.Message);
            }
        }
        #endregion

        #region "--设置窗口标题"
        private void SetFormText(Form form)
        {
            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                // GetExecutingAssembly returns the assembly that holds this class, so the version
                // and title come from the helper DLL, not necessarily from the main executable.
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
                string version = versionInfo.FileVersion;

                //获取当前应用程序名称
                form.Text = ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(),typeof(AssemblyTitleAttribute),false)).Title + " v"+ version;
            }
            catch (Exception ex)
            {
                // A missing AssemblyTitleAttribute makes the cast yield null, and the resulting
                // null dereference is reported here.
                throw new Exception("设置窗口标题出错: " + ex.Message);
            }
        }
        #endregion

        #region "--自动调整下拉窗大小"
        /// <summary>
        /// 自动调整ComboBox下拉列表框的宽度
        /// </summary>
        /// <param name="comboBox">需要调整的ComboBox控件</param>
        public void AdjustComboBoxDropDownListWidth(object  comboBox)
        {
            Graphics graphics = null;
            Font font = null;
            try
            {
                ComboBox combo = null;

                // 处理不同类型的输入
                if (comboBox is ComboBox )
                {
                    combo = (ComboBox)comboBox;
                }
                else  if (comboBox is ToolStripComboBox )
                {
                    combo = ((ToolStripComboBox )comboBox).ComboBox ;
                }
                else
                {
                    return;
                }

                // Measuring starts from the current control width, so the drop-down is never made
                // narrower than the box.
                int maxWidth = combo.Width;
                graphics = combo.CreateGraphics();
                font = combo.Font;
                // The scroll bar width is added only when the list will scroll. For example, with
                // 12 items and MaxDropDownItems of 8, each measured width gets
                // SystemInformation.VerticalScrollBarWidth added.
                int vertScrollBarWidth = (combo.Items.Count > combo.MaxDropDownItems) ? SystemInformation.VerticalScrollBarWidth : 0;
                int newWidth;

                foreach (object item in combo.Items)
                {
                    if (item != null)
                    {
                        // Worked example: an item that measures 150.7 px truncates to 150; adding
                        // a 17 px scroll bar gives 167, which replaces a control width of 120 as
                        // the maximum.
                        newWidth = (int)graphics.MeasureString(item.ToString().Trim(), font).Width + vertScrollBarWidth;
                        if (maxWidth < newWidth)
                            maxWidth = newWidth;
                    }
                }
                // Any exception before this line is swallowed by the empty catch, and the width is
                // left unchanged.
                combo.DropDownWidth = maxWidth;
            }
            catch 
            {
            }
            finally
            {
                // Only the Graphics is disposed here, because the font belongs to the control.
                if (graphics != null)
                    graphics.Dispose();
            }
        }
        #endregion

        #region "--读取app配置项值(app.config节点)" 
        /// <summary>
         /// 根据项名称读取app配置项的值
         /// </summary>
         /// <param name="keyName">项名称</param>
         /// <returns>返回项对应值</returns>
        public static string Read_keyValue(string keyName)
        {
            string key="0";
            string ExePath = Application.ExecutablePath;

            Configuration Setting = ConfigurationManager.OpenExeConfiguration(ExePath);  //该方法获取得到Configurations对象
            try
            {
                // The indexer returns null for an absent key, so the .Value access throws and
                // control reaches the catch block.
                key = Setting.AppSettings.Settings[keyName].Value;
                if (key == "")
                {
                    // An empty value is treated the same as a missing one: "0" is persisted to the
                    // file as well as returned.
                    Write_keyValue(keyName, "0");
                    return "0";
                }
                else
                {
                    return key;
                }
            }
            catch
            {
                // If Write_keyValue itself fails here, that exception propagates to the caller.
                Write_keyValue(keyName, "0");
                return "0";
            }
        }
        #endregion

        #region"--写入APP配置项和值"
          /// <summary>
          /// 写入配置项和值
          /// </summary>
          /// <param name="keyName">配置项</param>
          /// <param name="keyValue">配置值</param>
        public static  void Write_keyValue(string keyName, string keyValue)
        {
            string ExePath = Application.ExecutablePath;
            Configuration setting = ConfigurationManager.OpenExeConfiguration(ExePath);  //该方法获取得到Configurations对象    
            // AllKeys is a copied array, so removing entries while looping over it does not
            // disturb the loop. Key comparison is exact and case-sensitive.
            string[] Get_keys = setting.AppSettings.Settings.AllKeys;
            foreach (string key in Get_keys)
            {
                if (key == keyName)
                {
                    setting.AppSettings.Settings.Remove(key);
                }
            }
            setting.AppSettings.Settings.Add(keyName, keyValue);
            // Saving with Modified writes only the properties that changed.
            setting.Save(ConfigurationSaveMode.Modified);
            // Without this refresh, ConfigurationManager.AppSettings would keep serving the cached
            // values until the process restarts.
            ConfigurationManager.RefreshSection("appSettings");
        }
        #endregion
    }
}
