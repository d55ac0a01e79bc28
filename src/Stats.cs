/*
 * Exposes the score, hit count and graze count of the most recent SetInfo in a shared list as
 * static properties.
 */
using System.Collections.Generic;
using Aether.SceneGraph;
using Aether.CmpMessages;
using Aether.Components;
using Aether.Renderables;
using Aether.GameEntities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Aether
{
    public static class Stats
    {
        public static List<SetInfo> SetsInfoList = new List<SetInfo>(5);

        public static long Score
        {
            get
            {
                // With no sets, the score reads as 0 and writes are ignored.
                if (SetsInfoList.Count > 0)
                    return SetsInfoList[SetsInfoList.Count - 1].Score;
                else
                    return 0;
            }
            set
            {
                if (SetsInfoList.Count > 0)
                    SetsInfoList[SetsInfoList.Count - 1].Score = value; 
            }
        }

        public static int HitCount
        {
            get
            {
                // Unlike Score there is no empty check: with an empty list the index is -1 and
                // List throws ArgumentOutOfRangeException, and the same holds for GrazeCount.
                return SetsInfoList[SetsInfoList.Count - 1].HitCount;
            }
            set
            {
                SetsInfoList[SetsInfoList.Count - 1].HitCount = value;
            }
        }

        public static long GrazeCount
        {
            get
            {
                return SetsInfoList[SetsInfoList.Count - 1].GrazeCount;
            }
            set
            {
                SetsInfoList[SetsInfoList.Count - 1].GrazeCount = value;
            }
        }
    }
}
