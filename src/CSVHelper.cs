/*
 * Loads a CSV text asset from Resources and returns its data rows keyed by the first column, each
 * mapped to all of its fields.
 */
using System.Collections.Generic;
using UnityEngine;

namespace XXEngine
{
    /// <summary>
    /// CSV加载工具- 主要用于 数据加载
    /// </summary>
    public class CSVHelper
    {
        public static Dictionary<string, string[]> Read(string path)
        {
            Dictionary<string, string[]> dic = new Dictionary<string, string[]>();
            //读取csv文本
            TextAsset binAsset = Resources.Load<TextAsset>(path);
            // Resources.Load returns null for a missing asset, so the path must exist or this line
            // throws.
            string str = binAsset.text;
            //将整个字符串以换行符为标志拆分
            string[] groups = str.Replace("\r\n", "\n").Split('\n');
            //先去除前两行数据项，并且生成一个组数据
            for (int i = 2; i < groups.Length; i++)
            {
                if (string.IsNullOrEmpty(groups[i])) continue;
                string[] datas = groups[i].Split(',');
                if (!dic.ContainsKey(datas[0]))
                {
                    dic.Add(datas[0], datas);
                }
            }
            return dic;
        }
    }
}
