/*
 * Writes an amount as text using the characters in NumCHS and Unit. The sign is dropped, the value
 * is rounded to cents and turned into a digit string of at most 15 digits. Each digit is then
 * paired with the unit at the same position.
 */
using System;

namespace ZendeTix.Core.Helper
{
	public class CurrencyHelper
	{
		public static string AmountInWords(decimal num)
		{
			string NumCHS = "零壹贰叁肆伍陆柒捌玖";
			string Unit = "万仟佰拾亿仟佰拾万仟佰拾元角分";
			string Val = "";
			string str = "";
			string Rslt = "";
			int i, m;
			string r = "";
			string u = "";
			int s = 0;

			num = Math.Round(Math.Abs(num), 2);
			str = ((Int64)(num * 100)).ToString();
			m = str.Length;
			if (m > 15) { return "溢出"; }
			// Trimming Unit from the left lines up its last character with the cent digit. For
			// example, 12.50 becomes "1250", m is 4, and only the last four units remain.
			Unit = Unit.Substring(15 - m);

			for (i = 0; i < m; i++)
			{
				Val = str.Substring(i, 1);
				int v = Convert.ToInt32(Val);
				// s counts zeros since the last nonzero digit. Positions m-3, m-7, m-11 and m-15
				// are group boundaries, where a unit may be written even for a zero digit.
				if (i != m - 3 && i != m - 7 && i != m - 11 && i != m - 15)
				{
					if (Val == "0") { r = ""; u = ""; s++; }
					else if (Val != "0" && s != 0) { r = "零" + NumCHS.Substring(v, 1); u = Unit.Substring(i, 1); s = 0; }
					else { r = NumCHS.Substring(v, 1); u = Unit.Substring(i, 1); s = 0; }
				}
				else if (Val != "0" && s != 0) { r = "零" + NumCHS.Substring(v, 1); u = Unit.Substring(i, 1); s = 0; }
				else if (Val != "0" && s == 0) { r = NumCHS.Substring(v, 1); u = Unit.Substring(i, 1); s = 0; }
				else if (Val == "0" && s >= 3) { r = ""; u = ""; s++; }
				else if (m >= 11) { r = ""; s++; }
				else { r = ""; u = Unit.Substring(i, 1); s++; }
				if (i == m - 11 || i == m - 3) { u = Unit.Substring(i, 1); }
				Rslt = Rslt + r + u;
				if (i == m - 1 && Val == "0") { Rslt = Rslt + "整"; }
			}

			if (num == 0)
			{
				Rslt = "零元整";
			}

			return Rslt;
		}
	}
}
