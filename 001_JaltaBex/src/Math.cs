/*
 * Holds a float PI constant and static random helpers built on one shared System.Random with a
 * fixed seed. Every overload draws from that same generator, and getRandomArr uses it to shuffle
 * the indices 0 to count-1.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using JaltaBex;


namespace JaltaBex
{
	/// <summary>
	/// 수학 관련 처리
	/// @date 2015-04-11
	/// </summary>
	public class JaltaBexMath
	{
		public const float PI = 3.1415927f;
	}

	/// <summary>
	/// 우연에 따른 난수 처리
	/// 
	/// 사용예) 
	///			float value = JaltaBexRandom.random(); //0과 1사이의 float 반환
	/// 
	/// @date 2015-04-11
	/// </summary>	
	public class JaltaBexRandom
	{
		/// <summary>
		/// A fixed seed makes the sequence repeat identically on every run.
		/// </summary>
		static Random r = new Random(9999);
		
        public static float random()
        {
            // Next(0,10000) gives 0..9999, so the result lies in 0 to 0.9999 in steps of 0.0001.
            float val = getRandomNum(0, 10000);
            return val/10000f;
        }
		public static int random(int max)
		{
			return r.Next(max);
		}
		
		/// <summary>
		/// As with Random.Next, min is inclusive and max is exclusive.
		/// </summary>
		public static int random(int min, int max)
		{
			return r.Next(min, max);
		}
		
		public static int getRandomInt(int min, int max)
		{
			return r.Next(min, max);
		}
		
		public static float getRandomNum(int min, int max)
		{		
			return r.Next(min, max);
		}

		/// <summary>
		/// Each pass picks one remaining index at random and appends it. Example: count 3 yields a
		/// permutation such as {2,0,1}, with no repeats.
		/// </summary>
		public static int[] getRandomArr(int count)
		{
			List<int> tempArr = new List<int>();

			for (int i = 0; i < count; ++i)
			{
				tempArr.Add(i);
			}

			int[] arr = new int[count];

			while(tempArr.Count > 0)
			{
				int num = getRandomInt(0, tempArr.Count);
				int index = count-tempArr.Count;
				arr[index] = tempArr[num];
                tempArr.RemoveAt(num);                
			}

			tempArr = null;

			return arr;
		}
	}
}
