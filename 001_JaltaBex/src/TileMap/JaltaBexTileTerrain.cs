/*
 * Stores terrain samples, plus a list of four values per terrain id read as a 2 by 2 grid, and
 * finds which terrain fits next to another. The constructor registers brush offsets up to two
 * cells away on each axis, each with the side numbers that relate that neighbour. checkMatch
 * compares the touching entries of two terrains for one side. getMatchTerrain picks the terrain
 * that matches the most given sides. getTerrainCenter finds a terrain whose every entry equals one
 * value. dispose empties and releases every store.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;
using Newtonsoft.Json.Linq;

namespace JaltaBex.TileMap {
    public class JaltaBexTileBrushData {

        /// <summary>
        /// Side numbers, 0 to 3 as used by checkMatch, for the neighbour at offset x, y.
        /// </summary>
        public int[] arr;
        public int x = 0;
        public int y = 0;
    }

    public class JaltaBexTileTerrain {

        public List<JaltaBexTileTerrainSample> terrains = new List<JaltaBexTileTerrainSample>();

        public Dictionary<string, List<int>> infoDict = new Dictionary<string,List<int>>();

        public List<JaltaBexTileBrushData> brushArr = new List<JaltaBexTileBrushData>();

        public JaltaBexTileTerrain() {
            // Side 0 is the cell above (y -1), 1 is below, 2 is left and 3 is right. Diagonal
            // cells carry both of their sides, so (-1, -1) has 0 and 2. The same pattern repeats
            // for cells two away.
            this.addBrush(0, -1, 0);
            this.addBrush(0, 1, 1);
            this.addBrush(-1, 0, 2);
            this.addBrush(1, 0, 3);
            this.addBrush(-1, -1, 0, 2);
            this.addBrush(1, -1, 0, 3);
            this.addBrush(-1, 1, 1, 2);
            this.addBrush(1, 1, 1, 3);

            this.addBrush(0, -2, 0);
            this.addBrush(-1, -2, 0, 2);
            this.addBrush(1, -2, 0, 3);

            this.addBrush(0, 2, 1);
            this.addBrush(-1, 2, 1, 2);
            this.addBrush(1, 2, 1, 3);

            this.addBrush(-2, 0, 2);
            this.addBrush(-2, -1, 2, 0);
            this.addBrush(-2, 1, 2, 1);

            this.addBrush(2, 0, 3);
            this.addBrush(2, -1, 3, 0);
            this.addBrush(2, 1, 3, 1);

            this.addBrush(-2, -2, 0, 2);
            this.addBrush(2, -2, 0, 3);

            this.addBrush(-2, 2, 1, 2);
            this.addBrush(2, 2, 1, 3);


        }

        public void addBrush(int x,int y,params int[] arr) {
            JaltaBexTileBrushData info = new JaltaBexTileBrushData();
            info.x = x;
            info.y = y;
            info.arr = arr;
            brushArr.Add(info);
        }

        /// <summary>
        /// Returns the first id whose entries all equal index, or -1 if none do. For example, a
        /// terrain of 0, 0, 0, 0 is found for index 0. An empty list counts as a match for any
        /// index, and dictionary order decides the winner when several ids match.
        /// </summary>
        public int getTerrainCenter(int index) {
            int matchCount = 0;
            foreach (KeyValuePair<string, List<int>> kv in this.infoDict) {
                matchCount = 0;
                List<int> arr = this.infoDict[kv.Key];
                for (int vi = 0; vi < arr.Count; vi++) {
                    if (arr[vi] == index) {
                        matchCount++;
                    }
                }
                if (matchCount == arr.Count) {
                    return int.Parse(kv.Key);
                }
            }
            return -1;
        }

        /// <summary>
        /// Each JSON item must supply a name and a tile number. Samples made here have no texture.
        /// </summary>
        public void addTerrainSamples(List<JObject> arr) {
            if (arr != null) {
                for (int vi = 0; vi < arr.Count; vi++) {
                    JObject item = arr[vi];
                    this.addTerrainSample((string)item["name"],(uint)item["tile"],null);
                }
            }
        }

        public void addTerrainSample(string name,uint gid,Texture2D texture) {
            JaltaBexTileTerrainSample info = new JaltaBexTileTerrainSample();
            info.name = name;
            info.gid = gid;
            info.texture = texture;
            terrains.Add(info);
        }

        public void addTerrain(int id, List<int> arr) {
            if (arr != null) {
                // Ids are stored as strings, so a later call with the same id replaces the earlier
                // list. A null list is ignored.
                infoDict[id.ToString()] = arr;
            }
        }

        /// <summary>
        /// For each stored terrain, counts how many of the given sides match against fixedId, and
        /// keeps the first one with the highest count. With sides [0, 2], a terrain fitting both
        /// above and to the left scores 2 and beats one that fits only above. Returns -1 if no
        /// terrain matches any side.
        /// </summary>
        public int getMatchTerrain(int fixedId, List<int> matchDre) {
            var arr = infoDict[fixedId.ToString()];
            int maxMatches = 0;
            int bestId = -1;
            foreach (KeyValuePair<string, List<int>> kv in this.infoDict) {
                int matchCount = 0;
                int j = 0;
                for (int i = 0; i < matchDre.Count; i++) {
                    j = int.Parse(kv.Key);
                    bool ret = checkMatch(fixedId, j, matchDre[i]);
                    if (ret) matchCount++;
                }
                if (matchCount > maxMatches) {
                    maxMatches = matchCount;
                    bestId = j;
                }
            }
            return bestId;
        }



        public bool checkMatch(int fixedId, int id,int dre,int topLeft=-1) {
            // Both ids must be stored. The dictionary indexer throws for an unknown id, and the
            // null check only covers a stored null.
            List<int> info1 = this.infoDict[id.ToString()];
            List<int> info2 = this.infoDict[fixedId.ToString()];
            if (info1 != null && info2 != null) {

                // A non-negative topLeft also requires the candidate's entry 0 to equal it.
                if (topLeft >= 0) {
                    if (info1[0] != topLeft) {
                        return false;
                    }
                }

                // Side 0 puts id above fixedId, so id's bottom pair (entries 2 and 3) must equal
                // fixedId's top pair (0 and 1). Side 1 is the reverse. Side 2 puts id on the left,
                // so its right column (1 and 3) meets fixedId's left column (0 and 2). Side 3 puts
                // id on the right.
                if (dre == 0) {
                    if (info1[2] == info2[0] && info1[3] == info2[1]) {
                        return true;
                    }
                } else if (dre == 1) {
                    if (info1[0] == info2[2] && info1[1] == info2[3]) {
                        return true;
                    }
                } else if (dre == 2) {
                    if (info1[1] == info2[0] && info1[3] == info2[2]) {
                        return true;
                    }
                } else if (dre == 3) {
                    if (info1[0] == info2[1] && info1[2] == info2[3]) {
                        return true;
                    }
                }
            }
            return false;
        }

        public void dispose() {
            int c = terrains.Count;
            for (int vi = 0; vi < c; vi++) {
                terrains[vi].dispose();
            }
            terrains.RemoveRange(0, terrains.Count);
            terrains = null;

            // Keys are copied to a list first, because removing from a Dictionary while
            // enumerating it throws.
            var removelist = infoDict.ToList();

			foreach (KeyValuePair<string, List<int>> item in removelist) {
				infoDict.Remove(item.Key);
			}
            infoDict = null;
        }
    }
}
