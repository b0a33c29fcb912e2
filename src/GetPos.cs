/*
 * Builds C# source text for a List<ATile> from the world positions of this object's active
 * children, one OffsetPos entry per child, and appends it to a fixed .cs file when the scene
 * starts. Inactive children are left out.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GetPos : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Transform T = this.transform;
        string writerline = "new List<ATile>(){\n";
        for (int i = 0; i < T.childCount; i++)
        {

            if (T.GetChild(i).gameObject.activeSelf)
            {
                writerline += System.FormattableString.Invariant($"new ATile{{\nOffsetPos = new Vector3({T.GetChild(i).position.x}f,{T.GetChild(i).position.y}f,{T.GetChild(i).position.z}f),\n");
                writerline += "},\n";
            }


        }
        writerline += "},";

        #region 输出
        WriteTrainSort(writerline);
        #endregion


    }
    public static void WriteTrainSort(string file)
    {
        // The path is relative to the process working directory, and the append flag adds each
        // run's output to the end of the file, so repeated runs stack multiple list literals.
        StreamWriter sw = new StreamWriter($"Assets/Prefab/MapType.cs", true);
        sw.Write(file);
        sw.Flush();
        sw.Close();
        Debug.Log("配置结束");
    }

}
