/*
 * Loads an override arena layout from Arena.txt in the folder above the data path, with one array
 * of ArenaIds per line. It returns null when the file is missing or when its first line contains
 * "/". Cells are comma-separated, spaces are removed, and empty or unknown cells are skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Alvimex
{
    public static class ArenaDebug
    {
        /// <summary>
        /// Save先 : ゲームフォルダの横
        /// Arena.txt にIDを「,」で区切って書いて保存したら強制設定していい
        /// 1行目に「/」を含む場合はスルー
        /// </summary>
        public static ArenaIds[][] Load()
        {
            string path = Application.dataPath + "/../Arena.txt";

            if (!File.Exists(path))
            {
                return null;
            }

            // ReadLines is lazy, so First and the foreach each read the file separately.
            var lines = File.ReadLines(path);

            if(lines.First().Contains("/")) { return null; }

            var list = new List<ArenaIds[]>();
            foreach (string l in lines)
            {
                var cells = l.Replace(" ", "").Split(',');

                var tmp = new List<ArenaIds>(cells.Length);
                for (int i = 0; i < cells.Length; i ++)
                {
                    if (!string.IsNullOrEmpty(cells[i]))
                    {
                        if (Enum.TryParse(cells[i], out ArenaIds aid))
                        {
                            tmp.Add(aid);
                        } else
                        {
                            // Unknown names are logged and dropped rather than failing the whole
                            // load.
                            Debug.LogError("ArenaIds not found: " + cells[i]);
                        }
                    }
                }

                // One ID becomes [id, None, None], and two IDs become [None, a, b]; for example
                // "A,B" gives [None, A, B]. Any other count is kept as parsed, so a blank line
                // gives an empty array.
                if(tmp.Count == 1)
                {
                    list.Add(new ArenaIds[] { tmp[0], ArenaIds.None, ArenaIds.None });
                } else if (tmp.Count == 2)
                {
                    list.Add(new ArenaIds[] { ArenaIds.None, tmp[0], tmp[1] });
                } else
                {
                    list.Add(tmp.ToArray());
                }
            }

            return list.ToArray();
        }
    }
}
