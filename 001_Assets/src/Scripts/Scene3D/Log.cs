/*
 * Collects Error, Assert and Exception log messages through Application.logMessageReceived. Each
 * message goes into two static lists. Update appends the first list to outLog.txt, which Start
 * deletes. OnGUI draws the second list on screen in red and trims it when it overflows the screen.
 * Static Info, Error, Warning and Exception helpers format their arguments and forward them to
 * Unity's Debug. WriteText overwrites a named file under the resource directory.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class Log : MonoBehaviour
{

    /// <summary>
    /// Lines waiting to be drawn by OnGUI.
    /// </summary>
    public static List<string> mLines = new List<string>();
    /// <summary>
    /// Lines waiting to be appended to the log file by Update.
    /// </summary>
    public static List<string> mWriteTxt = new List<string>();

    private string outpath;

    /// <summary>
    /// 完整资源路径
    /// </summary>
    public static string writeDir
    {
        // Returns persistentDataPath on Android and iOS and streamingAssetsPath in the Windows and
        // macOS editors. On any other platform it returns an empty string, so paths become
        // relative.
        get
        {

            if (Application.platform == RuntimePlatform.Android)
            {
                return Application.persistentDataPath + "/yd_res/";
            }
            else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
            {
                return Application.streamingAssetsPath + "/yd_res/";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return Application.persistentDataPath + "/yd_res/";
            }

            return string.Empty;
        }
    }


    void Start()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            if (!Directory.Exists(writeDir))
            {
                Directory.CreateDirectory(writeDir);
            }
            outpath = writeDir + "outLog.txt";
        }
        else {
            outpath = writeDir + "outLog.txt";
        }
        
        // Each run starts with an empty log file.
        if (File.Exists(outpath))
        {
            File.Delete(outpath);
        }

        Application.logMessageReceived += this.HandleLog;
    }


    void Update()
    {
        if (mWriteTxt.Count > 0)
        {
            // Iterates a snapshot and removes each line by value after writing it, so lines added
            // during the loop wait for the next frame.
            string[] temp = mWriteTxt.ToArray();
            foreach (string t in temp)
            {
                
                // The file is reopened in append mode for every line.
                using (StreamWriter sw = new StreamWriter(outpath, true, Encoding.UTF8))
                {
                    sw.WriteLine(t);
                }
                mWriteTxt.Remove(t);
                
            }
            
        }
    }
    void OnGUI()
    {
        GUI.color = Color.red;
        int max = 0;        
        // Draws lines top to bottom until a label's top comes within 10 pixels of the screen
        // bottom. The index of that label is remembered in max.
        for (int i = 0, imax = mLines.Count; i < imax; ++i)
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                GUIStyle fontStyle = new GUIStyle();  //新建一个GUIStyle  
                fontStyle.normal.background = null;    //这是设置背景填充的  
                fontStyle.normal.textColor = new Color(1, 0, 0);   //设置字体颜色的  
                fontStyle.fontSize = 28;       //字体大小  
                GUILayout.Label(mLines[i], fontStyle);
            }
            else {
                GUILayout.Label(mLines[i]);
            }
            
            float bottom = Screen.height - GUILayoutUtility.GetLastRect().y;
            if (bottom <= 10)
            {
                max = i;
                break;
            }
        }

        /// <summary>
        /// 充不满整个屏幕
        /// </summary>
        if (max != 0)
        {
            // Keeps only the lines from max onward. For example, with 50 lines and overflow at
            // index 30, the first 30 are dropped and 20 remain. When overflow happens at index 0,
            // max stays 0 and nothing is trimmed.
            int cutOffCount = mLines.Count - max;
            if (cutOffCount > 0)
            {
                List<string> temp = mLines.GetRange(max, cutOffCount);
                mLines.Clear();
                mLines.AddRange(temp);
            }
            else
            {
                mLines.Clear();
            }
        }
    }

   
    void HandleLog(string logString, string stackTrace, LogType type)
    {

        // Log and Warning messages are ignored, so only errors, asserts and exceptions are
        // recorded.
        if (type == LogType.Log || type == LogType.Warning)
        {
            return;
        }
        mWriteTxt.Add(logString);
        // The on-screen list is filled only while playing; the file list always receives the line.
        if (Application.isPlaying)
        {
            mLines.Add(logString);
        }

    }

    /// <summary>
    /// An empty format string is skipped; otherwise the arguments are formatted with string.Format
    /// before being logged.
    /// </summary>
    public static void Info(string format, params object[] args)
    {
        if (string.Empty == format)
        {
            return;
        }

        string formatStr = string.Format(format, args);
        
            Debug.Log(formatStr);
        
    }

    public static void Error(string format, params object[] args)
    {
        if (string.Empty == format)
        {
            return;
        }

        string formatStr = string.Format(format, args);
        
            Debug.LogError(formatStr);
       
    }

    public static void Warning(string format, params object[] args)
    {
        if (string.Empty == format)
        {
            return;
        }

        string formatStr = string.Format(format, args);
       
            Debug.LogWarning(formatStr);
       
    }

    /// <summary>
    /// Produces two entries: the exception itself and an Error line carrying its message. Both pass
    /// through HandleLog.
    /// </summary>
    public static void Exception(System.Exception excep)
    {
       
            Debug.LogException(excep);
            Error("Exception:{0}", excep.Message);
      
    }

    private static string GetStacksInfo()
    {
        StringBuilder sb = new StringBuilder();
        System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
        System.Diagnostics.StackFrame[] frames = st.GetFrames();
        // Starts at frame 2, skipping this method's own frame and its direct caller.
        for (int i = 2; i < frames.Length; ++i)
        {
            sb.AppendLine(frames[i].ToString());
        }

        return sb.ToString();
    }

    /// <summary>
    /// The target file is deleted first, so content replaces any earlier file. Only Android and the
    /// Windows editor are handled; on other platforms nothing is written, and failures are logged
    /// rather than thrown.
    /// </summary>
    public static void WriteText(string fileName, string content)
    {
        try
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                if (!Directory.Exists(writeDir))
                {
                    Directory.CreateDirectory(writeDir);
                }

                string filePath = string.Format(writeDir + "{0}", fileName);
                File.Delete(filePath);
                using (StreamWriter sw = new StreamWriter(filePath, true, Encoding.UTF8))
                {
                    sw.WriteLine(content);
                }
            }
            else if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                if (!Directory.Exists(Application.streamingAssetsPath + "/yd_res"))
                {
                    Directory.CreateDirectory(Application.streamingAssetsPath + "/yd_res");
                }
                string filePath = Application.streamingAssetsPath + string.Format("/yd_res/{0}", fileName);
                File.Delete(filePath);
                using (StreamWriter sw = new StreamWriter(filePath, true, Encoding.UTF8))
                {
                    sw.WriteLine(content);
                }
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogErrorFormat("WriteText Exception An Exception, what:{0}", ex.Message);
        }
    }
}
