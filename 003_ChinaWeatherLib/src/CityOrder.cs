/*
 * Converts between positions in the flat list CityToUrl.CityName and pairs of province number and
 * city number within that province. It treats the list as consecutive blocks whose sizes are in
 * Count. Start adds the sizes of earlier provinces to find where a province's block begins, and
 * Find subtracts block sizes from a flat index until it fits.
 */
using System;

namespace ChinaWeatherLib
{
    /// <summary>
    /// 省份和城市的序号，城市按省份分组，取自CityToUrl的CityName
    /// </summary>
    public class CityOrder
    {
        // 每个省份的城市数，顺序与选择城市页的省份列表一致（北京 … 港澳台）
        private static int[] Count = { 11, 18, 31, 9, 12, 21, 14, 6, 20, 12, 18, 16, 13, 13, 9, 13, 12, 14, 22, 5, 4, 17, 10, 9, 8, 19, 13, 7, 13, 14, 11, 5 };

        /// <summary>
        /// 第k个省份的城市
        /// </summary>
        public static string[] Getcity2(int k)
        {
            string[] city = new string[Count[k]];
            Array.Copy(CityToUrl.CityName, Start(k), city, 0, Count[k]);
            return city;
        }

        /// <summary>
        /// 城市所在省份的序号，没有这个城市时为0
        /// </summary>
        public static int GetCityOrder1(string city)
        {
            return Find(city)[0];
        }

        /// <summary>
        /// 城市在它的省份里的序号，没有这个城市时为0
        /// </summary>
        public static int GetCityOrder2(string city)
        {
            return Find(city)[1];
        }

        private static int Start(int k)
        {
            int start = 0;
            for (int i = 0; i < k; i++)
            {
                start += Count[i];
            }
            return start;
        }

        private static int[] Find(string city)
        {
            int i = Array.IndexOf(CityToUrl.CityName, city);
            if (i < 0)
            {
                return new int[] { 0, 0 };
            }
            int k = 0;
            // Example: index 30 minus 11 leaves 19, and minus 18 leaves 1, giving province 2, city
            // 1. A missing city gives 0, 0, the same as the first city.
            while (i >= Count[k])
            {
                i -= Count[k];
                k++;
            }
            return new int[] { k, i };
        }
    }
}
