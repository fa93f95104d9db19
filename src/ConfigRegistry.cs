/*
 * Keeps small string values as hidden files in a folder under Common Program Files rather than in
 * the Windows registry. It uses one subfolder for trial data and one for the enabled value. The
 * constructor sets both folder paths and the drive-bound value name in static fields, so it must
 * run before any save or load. Saves create the folder, widen its access rules, hide it and write
 * UTF-8 text to a file named by the field, and loads read that file back. The trial load accepts a
 * value only if the characters decoded from it match the C: volume serial.
 */
using System;
using System.Text;
using iwb.OpenSTAGE.Common;
using System.Management;
using System.IO;

namespace iwb.OpenSTAGEStarter
{
    /// <summary>
    /// レジストリの情報を管理するクラス
    /// </summary>
    public sealed class ConfigRegistry
    {
        /// <summary>
        /// Both folder paths stay empty until an instance is built; every construction assigns them
        /// again, so all instances share one set of values.
        /// </summary>
        private static string REG_SUBKEY = "";
        private static string REG_SUBKEY_TRIAL = "";
        /// <summary>
        /// Fixed tail of the enabled value name; SaveRegistryString and LoadRegistryString also use
        /// it as the file-name pattern for entries in REG_SUBKEY.
        /// </summary>
        public static string REG_VALUE_ENABLE_FIX = "-51AA-4e16-AF96-E3438157E9F2}";
        public static string REG_VALUE_ENABLE = "";
        public static string REG_VALUE_DATE = "";
        public static string VOLUME_NUM = "";

        /// <summary>
        /// Holds VOLUME_NUM reversed, and stays empty when the WMI query in the constructor fails.
        /// </summary>
        public static string VOLUME_NUM_REV = "";
       public static string REG_VALUE_TRIAL =  "{30CF7FD7-DCFB-4c75-81B0-0E237B16A95B}";

        public ConfigRegistry()
        {
            string commonProgram = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles);
            
            // Path of the hidden root folder; its access rules and hidden flag are reapplied on
            // each construction.
            commonProgram = Path.Combine(commonProgram, CommonProperties.COMPANYNAME + "\\" + CommonProperties.FLDNAME);

            // set Full control to Users
            AccessControl.SetAccessRuleDir(commonProgram, "users");
            AccessControl.SetAccessRuleDir(commonProgram, "everyone");

            // set hidden directory
            AccessControl.SetHiddenDir(commonProgram);

            REG_SUBKEY          = Path.Combine(commonProgram, "{CAD00518-86D4-402b-942A-F3700F5191AF}\\{8C7B5D20-1901-444d-91A2-A8717C2813F5}");
            REG_SUBKEY_TRIAL    = Path.Combine(commonProgram, "{CAD00518-86D4-402b-942A-F3700F5191AF}\\{C314B40D-A8D1-4219-BB92-D61410B361C7}");

            try
            {
                // Reads the serial of the C: logical disk through WMI; any failure is swallowed,
                // leaving VOLUME_NUM and VOLUME_NUM_REV empty.
                using (ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"c:\""))
                {
                    disk.Get();
                    VOLUME_NUM = disk["VolumeSerialNumber"].ToString();
                    VOLUME_NUM_REV = getReverseVal(VOLUME_NUM);
                }

            }
            catch{}
            REG_VALUE_DATE    = "-3B71-43b4-A0C4";
            // Binds the enabled value name to this machine: a serial of 1A2B3C4D gives "{D4C3B2A1"
            // followed by REG_VALUE_ENABLE_FIX, so the name differs from machine to machine.
            REG_VALUE_ENABLE = "{" + VOLUME_NUM_REV + REG_VALUE_ENABLE_FIX;
        }

        /// <summary>
        /// Builds the reversed string one character at a time from the last index down to 0; for
        /// "AB12" it returns "21BA", and an empty input gives an empty string.
        /// </summary>
        private string getReverseVal(string val)
        {
            char[] chars = val.ToCharArray();
            int val_length = chars.Length - 1;
            string strRes = "";
            for (; val_length >= 0; val_length--)
            {
                strRes += chars[val_length].ToString();
            }
            return strRes;
        }

        #region RemoveRegistryKey_T
        /// <summary>
        /// Trial Version 処理
        /// 
        /// To Remove the Trial code registry in the system, for testing purpose.
        /// 
        /// </summary>
        public void RemoveRegistryKey_T()
        {
            try
            {
                // Deletes only the single trial file; the hidden folder itself is left in place,
                // and a failure to delete is ignored.
                File.Delete(Path.Combine(REG_SUBKEY_TRIAL, REG_VALUE_TRIAL));
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region SaveRegistryString_T
        /// <summary>
        /// Version Trial Process
        /// レジストリに任意のデータ型でデータを保存する。
        /// 例外が発生する可能性地があるのでいつもtry{コード}catch{}を設置する事
        /// </summary>
        /// <param name="strField">レジストリキーの任意の文字列フィールド名</param>
        /// <param name="newVal">保存する文字列</param>
        public void SaveRegistryString_T(String strField, String newVal)
        {
            // Null arguments throw before the try block, so they reach the caller even though
            // every file error below is swallowed.
            if (strField == null) throw new ArgumentNullException();
            if (newVal == null) throw new ArgumentNullException();

            try
            {
                string trialValue = Path.Combine(REG_SUBKEY_TRIAL, strField);

                // CreateDirectory
                Directory.CreateDirectory(REG_SUBKEY_TRIAL);

                // users Control
                AccessControl.SetAccessRuleDir(REG_SUBKEY_TRIAL, "users");
                // everyone Control
                AccessControl.SetAccessRuleDir(REG_SUBKEY_TRIAL, "everyone");

                // set hidden directory
                AccessControl.SetHiddenDir(REG_SUBKEY_TRIAL);

                // An existing file is removed first instead of overwritten, because the earlier
                // save hid it and opening a hidden file in create mode fails on Windows.
                if (File.Exists(trialValue))
                {
                    File.Delete(trialValue);
                }

                var ret = System.Text.Encoding.UTF8.GetBytes(newVal);
                // Text is stored as raw UTF-8 bytes with no byte order mark, matching the
                // UTF8.GetString decoding in the load methods.
                File.WriteAllBytes(trialValue, ret);

                // set Full control to Users
                AccessControl.SetAccessRuleFile(trialValue, "users");
                AccessControl.SetAccessRuleFile(trialValue, "everyone");

                // set hidden file
                AccessControl.SetHiddenFile(trialValue);
            }
            catch (Exception)
            {
                // レジストリに保存できなくてもそんなに問題が起きないため、ここで例外処理
            }
        }
        #endregion

        #region SaveRegistryString
        public void SaveRegistryString(String strField, String newVal)
        {
            if (strField == null) throw new ArgumentNullException();
            if (newVal == null) throw new ArgumentNullException();

            try
            {
                // CreateDirectory
                Directory.CreateDirectory(REG_SUBKEY);

                // users Control
                AccessControl.SetAccessRuleDir(REG_SUBKEY, "users");
                // everyone Control
                AccessControl.SetAccessRuleDir(REG_SUBKEY, "everyone");

                // set hidden directory
                AccessControl.SetHiddenDir(REG_SUBKEY);

                string savePathUrl = Path.Combine(REG_SUBKEY, strField);

                // Removes every file in the folder whose name ends with REG_VALUE_ENABLE_FIX,
                // including ones named for another volume serial, so after the write the only
                // matching entry left is this one if strField ends with that suffix.
                string[] allfiles = Directory.GetFiles(REG_SUBKEY, "*" + REG_VALUE_ENABLE_FIX);

                foreach (string file in allfiles)
                {
                    File.Delete(file);
                }

                var ret = System.Text.Encoding.UTF8.GetBytes(newVal);
                File.WriteAllBytes(savePathUrl, ret);

                // set Full control to Users
                AccessControl.SetAccessRuleFile(savePathUrl, "users");
                AccessControl.SetAccessRuleFile(savePathUrl, "everyone");

                // set hidden file
                AccessControl.SetHiddenFile(savePathUrl);
            }
            catch (Exception)
            {
                // レジストリに保存できなくてもそんなに問題が起きないため、ここで例外処理
            }
        }
        #endregion

        #region LoadRegistryString_T
        /// <summary>
        /// Version Trial Process
        /// レジストリに保存されている任意の文字列フィールドのデータを取得する。
        /// 例外が発生する可能性地があるのでいつもtry{コード}catch{}を設置する事
        /// </summary>
        /// <param name="strField">レジストリキーの任意の文字列フィールド名</param>
        /// <param name="strDefault">保存情報が無い時のデフォルトの文字列</param>
        public string LoadRegistryString_T(string strField, string strDefault)
        {
            if (strField == null) throw new ArgumentNullException();
            if (strDefault == null) throw new ArgumentNullException();

            try
            {
                string trialValue = Path.Combine(REG_SUBKEY_TRIAL, strField);
                // A missing file returns null rather than strDefault; an empty file, a serial
                // mismatch or any exception falls through to strDefault, so callers must handle
                // both.
                if (!File.Exists(trialValue))
                {
                    return null;
                }
                byte[] bytes = File.ReadAllBytes(trialValue);

                if (bytes.Length > 0)
                {
                    // 情報が保存されている
                    string tValue = System.Text.Encoding.UTF8.GetString(bytes);
                    // Decodes the serial from the odd positions of the stored text and accepts the
                    // value only when it equals this machine's VOLUME_NUM; the whole stored text,
                    // not the decoded part, is returned.
                    string volume_num = getDateOrVolumeNum(tValue, false);
                    if (volume_num.Equals(VOLUME_NUM))
                    {
                        return tValue;
                    }
                }
            }
            catch (Exception)
            {
                // とりあえず何かデータが壊れていることが多いので、何も考えない
            }

            // 情報が保存されていない or 壊れている
            return strDefault;
        }
        /// <summary>
        /// Strips REG_VALUE_DATE, the TXT_TRIAL_KEY_B resource text and every "{" by replacing them
        /// with the TXT_EMPTY resource, then keeps every other character: if what remains is
        /// "a1b2c3", isDate true keeps indexes 0, 2, 4 to give "abc" and false keeps 1, 3, 5 to
        /// give "123".
        /// </summary>
        public static string getDateOrVolumeNum(string value, bool isDate)
        {
            string ApprovalDateString = value.Replace(REG_VALUE_DATE, iwb.OpenSTAGEStarter.Properties.Resources.TXT_EMPTY);
            ApprovalDateString = ApprovalDateString.Replace(iwb.OpenSTAGEStarter.Properties.Resources.TXT_TRIAL_KEY_B, iwb.OpenSTAGEStarter.Properties.Resources.TXT_EMPTY);
            ApprovalDateString = ApprovalDateString.Replace("{", iwb.OpenSTAGEStarter.Properties.Resources.TXT_EMPTY);
            char[] ApprovalDateStringArr = ApprovalDateString.ToCharArray();
            string strRes = "";
            for (int i = 0; i < ApprovalDateStringArr.Length; i++)
            {
                if (isDate)
                {
                    if (i % 2 == 0)
                    {
                        strRes += ApprovalDateStringArr[i].ToString();
                    }
                }
                else
                {
                    if (i % 2 != 0)
                    {
                        strRes += ApprovalDateStringArr[i].ToString();
                    }
                }
            }
            return strRes;
        }
        #endregion

        #region LoadRegistryString

        public string LoadRegistryString(string strField, string strDefault)
        {
            if (strField == null) throw new ArgumentNullException();
            if (strDefault == null) throw new ArgumentNullException();

            string strRetVal = strDefault;
            try
            {
                string savePathUrl = Path.Combine(REG_SUBKEY, strField);
                // Without the folder the method returns null rather than strDefault.
                if (!Directory.Exists(REG_SUBKEY))
                {
                    return null;
                }
                string[] allfiles = Directory.GetFiles(REG_SUBKEY, "*" + REG_VALUE_ENABLE_FIX);
                foreach (string file in allfiles)
                {
                    // Only a file whose full path equals the requested one is read; an empty file
                    // leaves strRetVal at strDefault.
                    if (file.Equals(savePathUrl))
                    {
                        byte[] bytes = File.ReadAllBytes(savePathUrl);

                        if (bytes.Length > 0)
                        {
                            strRetVal = System.Text.Encoding.UTF8.GetString(bytes);
                        }
                    }
                    else
                    {
                        return file;
                    }
                }
            }
            catch (Exception)
            {
                // とりあえず何かデータが壊れていることが多いので、何も考えない
            }

            return strRetVal;
        }
        #endregion
    }
}
