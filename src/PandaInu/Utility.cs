/*
 * Independent static helpers for rounding, shuffling, clamping, number formatting, time, room
 * scaling, store links and sorting order, sharing only read-only tables.
 */
using System;
using BigInteger = System.Numerics.BigInteger;
using UnityEngine;

namespace TelvaBex.PandaInu
{
	public static class Utility
	{
		/// <summary>
		/// 小数点第n位以下を四捨五入する
		/// </summary>
		public static float Round(float value, int figure)
		{ 
			// Rounds the magnitude and then reapplies the sign, so halves round away from zero.
			// With figure 2, one decimal is kept; for example Round(-1.26f, 2) uses place 10, v
			// 12.6, Floor(13.1) is 13, and the result is -1.3.
			int  sign = value >= 0 ? 1 : -1;
			int place = (int) Mathf.Pow(10, figure - 1);

			float v = Mathf.Abs(value) * place;
			return  sign * Mathf.Floor(v + 0.5f) / place;
		}

		/// <summary>
		/// Fisher-Yatesシャッフル
		/// </summary>
		/// <returns>シャッフルされた配列</returns>
		public static T[] Shuffle<T>(this T[] array)
		{
			int size = array.Length;
			T[] shuffled = new T[size];
			// The shuffle works on a copy, so the caller's array is left unchanged.
			Array.Copy(array, shuffled, size);

			for (int i = 0; i < array.Length; i++) {
				// Range's int upper bound is exclusive, so each slot swaps with itself or a later
				// slot.
				int swapIndex = UnityEngine.Random.Range(i, array.Length);
				T swapValue = shuffled[swapIndex];
				shuffled[swapIndex] = shuffled[i];
				shuffled[i] = swapValue;
			}

			return shuffled;
		}

		/// <summary>
		/// (min)以下に(value)が来る場合、(min)を返す / (max)以上に(value)が来る場合、(max)を返す
		/// </summary>
		public static T Clamp<T>(T value, T min, T max) where T : System.IComparable<T>
		{
			// min is checked first, so if min exceeds max, any value below min still returns min.
			if (value.CompareTo(min) < 0) {
				return min;
			} else if (value.CompareTo(max) > 0) {
				return max;
			} else {
				return value;
			}
		}

		public static string ToCommaValueStr(BigInteger index)
		{
			// Groups thousands with the current culture's separator, and zero prints as 0.
			return $"{index:#,0}";
		}

		/// <summary>
		/// 単位付き数値変換(万,億,兆) ※ 変換最大値 li9223372036854775807
		/// 仕様上、上から2単位までしか読み込まない
		/// </summary>
		public static string ToUnitValueString(BigInteger index)
		{
			string str = string.Empty;
			// Stops at the first unit whose next power of 10000 exceeds index, then prints that
			// unit and the one below it, dropping smaller digits. For example, 123456789 stops at
			// i=2 with number 12345, giving 1億2345万.
			for (int i = 0; i < NumberUnits.Length; i++) {
				BigInteger unitLimit = BigInteger.Pow(Place, i + 1);

				if (index >= unitLimit) { continue; }

				if (i == 0) {
					str = $"{index}";
					break;
				}

				BigInteger divisor = BigInteger.Pow(Place, i - 1);
				BigInteger number = index / divisor;

				long upper = (long)(number / Place);
				// lower is zero-padded to four digits, so 100000000 becomes 1億0000万.
				long lower = (long)(number % Place);

				str = $"{upper}{NumberUnits[i]}{lower:D4}{NumberUnits[i - 1]}";
				break;
			}
			// The result stays empty if index is at least 10000 to the power 17, beyond the last
			// unit.
			return str;
		}
		private static readonly int Place = 10000;
		private static readonly string[] NumberUnits = new string[] {
			"",   "万",    "億",    "兆",    "京",    "垓",    "秭",    "穣",    "溝",    "澗",
			"正", "載", "極", "恒河沙", "阿僧祇", "那由他", "無量大数",
		};

		/// <summary>
		/// 現在時刻をdoubleに変換
		/// </summary>
		public static double GetTime()
		{
			// Ticks are 100 ns each, so dividing by 10^7 gives seconds on the local clock.
			return DateTime.Now.Ticks / 1E+07;
		}

		/// <summary>
		/// 時間を調整する処理
		/// </summary>
		public static double TimeConsistency(double previousTime)
		{
			// A stored time that lies in the future is pulled back to the current time.
			if (previousTime > GetTime()) {
				previousTime = GetTime();
			}

			return previousTime;
		}

		/// <summary>
		/// 経過日数を取得
		/// </summary>
		public static int GetElapsedDays(System.DateTime currentTime, System.DateTime previousTime)
		{
			if (previousTime > currentTime) {
				previousTime = currentTime;
			}

			int secondsOfDay = 24 * 3600;
			var   now=new TimeSpan(currentTime.Ticks);
			var   pre=new TimeSpan(previousTime.Ticks);
			double nowCount=now .TotalSeconds/secondsOfDay;
			double preCount=pre .TotalSeconds/secondsOfDay;
			// Counts whole 24-hour spans, not calendar dates: 36 hours apart gives 1.5, which
			// casts to 1.
			return (int)(nowCount-preCount);
		}
		
		/// <summary>
		/// 部屋の背景に適した拡大率に修正
		/// </summary>
		public static Vector3 CalcRoomOriginReSize (Texture2D texture2D, Vector3 originScale, int targetNumber)
		{
			// Rescaling happens only when a texture is given and targetNumber is negative.
			if (texture2D == null || targetNumber >= 0) { return originScale; }

			float scaleRate = 1f;
			// Portrait textures are fitted by height to 1280 and others by width to 720; for
			// example, a 1440x2560 texture gives rate 2, which halves the scale.
			if (texture2D.width < texture2D.height) {
				scaleRate = (float)texture2D.height / (float)targetRoomTextureSize.y;
			} else {
				scaleRate = (float)texture2D.width / (float)targetRoomTextureSize.x;
			}
			return originScale / scaleRate;
		}
		private static readonly Vector2Int targetRoomTextureSize = new Vector2Int(720, 1280);

		/// <summary>
		/// アプリページのURLを開く
		/// </summary>
		private static readonly string IOSAppURL       = "https://itunes.apple.com/jp/app/id1000000001";
		private static readonly string AndroidAppURL = "https://play.google.com/store/apps/details?id=com.example.petapp";
		/// <summary>
		/// 同じデベロッパーが出しているアプリのページのURLを開く
		/// </summary>
		private static readonly string OtherIOSAppURL       = "https://itunes.apple.com/jp/developer/example-studio/id1000000002";
		private static readonly string OtherAndroidAppURL = "https://play.google.com/store/apps/developer?id=Example+Studio";
		/// <summary>
		/// アプリページのURLを開く
		/// </summary>
		public static void OpenAppPageURL()
		{
			// The Android store constant is opened on every platform.
			Application.OpenURL(AndroidAppURL);
		}

		/// <summary>
		/// 同じデベロッパーが出しているアプリのページのURLを開く
		/// </summary>
		public static void OpenOtherAppPageURL()
		{
			Application.OpenURL(OtherAndroidAppURL);
		}

		/// <summary>
		/// ソートオーダーを計算
		/// </summary>
		public static int CalcSortingOrder(float posY)
		{
			// Lower objects get higher orders and so draw in front; for example, y 1.234 gives
			// -123.
			return Mathf.RoundToInt((posY * 100)) * -1;
		}
	}
}
