/*
 * Static helpers for the UI and game economy: an email pattern check, duration and number
 * abbreviation, and four tiered converters. Each converter walks a table of ascending thresholds
 * from the second-highest entry down. The amount above each threshold is charged at the rate of
 * the next tier, then the remainder is clamped to that threshold. The bottom tier adds a flat or
 * ceiling-rounded amount.
 */
using UnityEngine;
using System.Text.RegularExpressions;
public class Utility {
	
	public static Color POSITIVE_COLOR = Color.green;
	public static Color NEGATIVE_COLOR = Color.red;
	public static Color NATURAL_COLOR = new Color(0.87f, 0.84f, 0.78f, 1);
	
	public static bool IsValidEmail(string emailaddress) {
		string patternLenient = null;
		//Email Id should be start with litter followed by [.,A-Z,a-z,0-9,_] no of chanracters then followed by "@" likewise "." must be between
		patternLenient = @"^([0-9a-zA-Z]([-\.\w]*[0-9a-zA-Z])*@([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,9})$"; 
		// Both the local part and each domain label must start and end with a letter or digit, and
		// each label needs at least two characters before its dot; the final part is 2 to 9
		// letters. A null argument makes Regex.IsMatch throw.
		if (Regex.IsMatch(emailaddress, patternLenient))
			 return true;
		return false;
	}
			
    public static int GameReloadTime = 30;
	/// <summary>
	/// Seconds per day and per hour, shared by both FormatTime overloads.
	/// </summary>
	private static int day = 86400;
	private static int hour = 3600;
	
	/// <summary>
    /// Formats the time from total seconds.
    /// </summary>
	/// <param name="seconds">Seconds.</param>
    public static string FormatTime(int seconds)
    {
		// Only the two largest units are shown: 90061 gives "1d 01h", 3725 gives "01h 02m" with
		// the seconds dropped, 125 gives "02m 05s" and 7 gives "07s". Zero and negative values
		// reach the last branch.
		string strTime = string.Empty;
		
		if(seconds >= day) {
			int days = seconds / day;
			int hours = (seconds%day)/ hour;
			strTime  = string.Format("{0:0}d {1:00}h", days, hours);
			return strTime;
		}
		if(seconds >= hour) {
			int hours = seconds / hour;
			int minutes = (seconds%hour)/ 60;
			int secs = seconds % 60;
			strTime  = string.Format("{0:00}h {1:00}m", hours, minutes);
			return strTime;
		}
		if(seconds >= 60) {
			int minutes = seconds / 60;
			seconds = seconds % 60;
			strTime  = string.Format("{0:00}m {1:00}s", minutes, seconds);
			return strTime;
		}

		strTime = string.Format("{0:00}s", seconds);

		return strTime;
    }

    /// <summary>
    /// Formats the time from total seconds.
    /// </summary>
	/// <param name="seconds">Seconds.</param>
    public static string FormatTime(long seconds)
    {
        // Same branches as the int overload, for durations beyond the int range.
        string strTime = string.Empty;

        if (seconds >= day)
        {
            long days = seconds / day;
            long hours = (seconds % day) / hour;
            strTime = string.Format("{0:0}d {1:00}h", days, hours);
            return strTime;
        }
        if (seconds >= hour)
        {
            long hours = seconds / hour;
            long minutes = (seconds % hour) / 60;
            long secs = seconds % 60;
            strTime = string.Format("{0:00}h {1:00}m", hours, minutes);
            return strTime;
        }
        if (seconds >= 60)
        {
            long minutes = seconds / 60;
            seconds = seconds % 60;
            strTime = string.Format("{0:00}m {1:00}s", minutes, seconds);
            return strTime;
        }

        strTime = string.Format("{0:00}s", seconds);

        return strTime;
    }

	/// <summary>
	/// Abbreviates with K, M or B using 0, 1 or 2 decimals, for example 1234567 with 2 decimals
	/// gives "1.23M". Values below 1000, negative values and any other decimalPlace fall through to
	/// plain ToString.
	/// </summary>
	public static string FormatNumber(long number, int decimalPlace = 2) {
		// Thresholds are floats so the division keeps its fraction instead of truncating.
		float billion = 1000000000;
		float million = 1000000;
		float thousand = 1000;
		
		if(decimalPlace == 0) {
			if (number >= billion) {
				return string.Format("{0:0}B", (number/billion));
			}
			
			if (number >= million) {
				return string.Format("{0:0}M", (number/million));
			}
			
			if (number >= thousand) {
				return string.Format("{0:0}K", (number/thousand));
			}
		}
		
		if(decimalPlace == 1) {
			if (number >= billion) {
				return string.Format("{0:0.0}B", (number/billion));
			}
			
			if (number >= million) {
				return string.Format("{0:0.0}M", (number/million));
			}
			
			if (number >= thousand) {
				return string.Format("{0:0.0}K", (number/thousand));
			}
		}
		
		if(decimalPlace == 2) {
			if (number >= billion) {
				return string.Format("{0:0.00}B", (number/billion));
			}
			
			if (number >= million) {
				return string.Format("{0:0.00}M", (number/million));
			}
			
			if (number >= thousand) {
				return string.Format("{0:0.00}K", (number/thousand));
			}
		}
		
		return number.ToString();
	}
	
	public static string FormatNumber(int number, int decimalPlace = 2) {
		float billion = 1000000000;
		float million = 1000000;
		float thousand = 1000;
		
		if(decimalPlace == 0) {
			if (number >= billion) {
				return string.Format("{0:0}B", (number/billion));
			}
			
			if (number >= million) {
				return string.Format("{0:0}M", (number/million));
			}
			
			if (number >= thousand) {
				return string.Format("{0:0}K", (number/thousand));
			}
		}
		
		if(decimalPlace == 1) {
			if (number >= billion) {
				return string.Format("{0:0.0}B", (number/billion));
			}
			
			if (number >= million) {
				return string.Format("{0:0.0}M", (number/million));
			}
			
			if (number >= thousand) {
				return string.Format("{0:0.0}K", (number/thousand));
			}
		}

		if(decimalPlace == 2) {
			if (number >= billion) {
				return string.Format("{0:0.00}B", (number/billion));
			}
			
			if (number >= million) {
				return string.Format("{0:0.00}M", (number/million));
			}
			
			if (number >= thousand) {
				return string.Format("{0:0.00}K", (number/thousand));
			}
		}
		
		return number.ToString();
	}
	
	/// <summary>
	/// Below 1000 a fractional input keeps its fraction in the fallback ToString, so 12.5 prints as
	/// "12.5".
	/// </summary>
	public static string FormatNumber(float number, int decimalPlace = 2) {
		float billion = 1000000000;
		float million = 1000000;
		float thousand = 1000;
		
		if(decimalPlace == 0) {
			if (number >= billion) {
				return string.Format("{0:0}B", (number/billion));
			}
			
			if (number >= million) {
				return string.Format("{0:0}M", (number/million));
			}
			
			if (number >= thousand) {
				return string.Format("{0:0}K", (number/thousand));
			}
		}

		if(decimalPlace == 1) {
			if (number >= billion) {
				return string.Format("{0:0.0}B", (number/billion));
			}
			
			if (number >= million) {
				return string.Format("{0:0.0}M", (number/million));
			}
			
			if (number >= thousand) {
				return string.Format("{0:0.0}K", (number/thousand));
			}
		}

		if(decimalPlace == 2) {
			if (number >= billion) {
				return string.Format("{0:0.00}B", (number/billion));
			}
			
			if (number >= million) {
				return string.Format("{0:0.00}M", (number/million));
			}
			
			if (number >= thousand) {
				return string.Format("{0:0.00}K", (number/thousand));
			}
		}
		
		return number.ToString();
	}

	/// <summary>
	/// For 7200 seconds: the part above one hour costs 3600/(86400/200)=8.33, rounded to 8; the
	/// part above one minute costs 3540/(3600/20)=19.67, rounded to 20; the remaining minute adds a
	/// flat 1, giving 29. Zero or negative input returns 0.
	/// </summary>
	public static int TimeToGold(long time) {
		long[] timeSteps = {
							60, /* 1 minutes */
							60*60, /* ~1 hour */
							24*60*60, /* ~24 hour */
							7*24*60*60 /* ~1 week */
						};
		float[] timeToGoldRate = {
							1,20,200,1000
						};
		int timeInGold = 0;
		
		// The loop starts at the second-highest step, so time beyond the top threshold (one day
		// here) is charged at the week rate with no upper cap.
		for(int i=timeSteps.Length-2;i >=0; i--) {
			if(time > timeSteps[i]) {
				// A long divided by a float yields a float, and Convert.ToInt32 rounds it to the
				// nearest integer, with halves going to even.
				timeInGold +=	System.Convert.ToInt32((time - timeSteps[i]) / (timeSteps[i+1] / timeToGoldRate[i+1]));
				time = timeSteps[i];
			}
		}
		
		if(time > 0) {
			timeInGold += (int)timeToGoldRate[0];
		}
		
		return timeInGold;
	}
	
	/// <summary>
	/// For 250000: the part above 100000 costs 150000/(1000000/20)=3, and the remaining 100000
	/// costs ceil(100000/20000)=5, giving 8. Below the first step, any positive amount costs at
	/// least 1.
	/// </summary>
	public static int CashToGold(long cash) {
		long[] cashSteps = {
							100000,
							1000000,
							10000000,
							100000000,
							1000000000,
							10000000000
						};
		
		float[] cashToGoldRate = {
							5,20,80,320,1280,5120
						};
		int cashInGold = 0;
		
		for(int i=cashSteps.Length-2;i >=0; i--) {
			if(cash > cashSteps[i]) {
				cashInGold +=	System.Convert.ToInt32((cash - cashSteps[i]) / (cashSteps[i+1] / cashToGoldRate[i+1]));
				cash = cashSteps[i];
			}
		}
		
		if(cash > 0) {
			cashInGold += Mathf.CeilToInt(cash / (cashSteps[0] / cashToGoldRate[0]));
		}
		
		return cashInGold;
	}
	
	/// <summary>
	/// For 1500: the part above 1000 gives 500/40=12.5, rounded half-to-even to 12; the next 900
	/// gives 900/20=45; the last 100 gives ceil(100/10)=10, for 67 seconds.
	/// </summary>
	public static long HealthToTime(long health) {
		long[] healthSteps = {
							100, /* 100 Life Points = 10 Seconds */
							1000, /* 1000 Life Points = ~1 minutes */
							10000,
							100000,
							1000000,
							10000000
						};
		
		float[] healthToTimeRate = {
							10,50,250,1250,6250,31250
						};
		long timeInSecs = 0;
		
		for(int i=healthSteps.Length-2;i >=0; i--) {
			if(health > healthSteps[i]) {
				timeInSecs +=	System.Convert.ToInt64((health - healthSteps[i]) / (healthSteps[i+1] / healthToTimeRate[i+1]));
				health = healthSteps[i];
			}
		}
		
		if(health > 0) {
			timeInSecs += Mathf.CeilToInt(health / (healthSteps[0] / healthToTimeRate[0]));
		}
		
		return timeInSecs;
	}

	/// <summary>
	/// For 5000000: the part above 1000000 gives 4000000/(10000000/909)≈363.6, rounded to 364; the
	/// remaining 1000000 gives ceil(1000000/10000)=100, for 464 seconds.
	/// </summary>
	public static long CashCostToTime(long cash) {
		long[] cashSteps = {
							1000000,
							10000000,
							100000000,
							1000000000, /* 1 Billion Coins = ~12 Hours */
							10000000000, /* 10 Billion Coins = ~3 Days */
							100000000000, /* 100 Billion Coins = ~18 Days */
							1000000000000
						};
		
		float[] timeToCoinsRate = {
							100f,
							909f,
							7186f, /* ~2 Hours */
							49400f, /* ~14 Hours */
							295286f, /* ~3.5 Days */
							1534823f,/* ~18 Days */
							6937073f
						};
		long time = 0;
		
		for(int i=cashSteps.Length-2;i >=0; i--) {
			if(cash > cashSteps[i]) {
				time +=	System.Convert.ToInt64((cash - cashSteps[i]) / (cashSteps[i+1] / timeToCoinsRate[i+1]));
				cash = cashSteps[i];
			}
		}
		
		if(cash > 0) {
			time += Mathf.CeilToInt(cash / (cashSteps[0] / timeToCoinsRate[0]));
		}
		
		return time;
	}

    public static string SplashUIType = "default";

    public const int CONNECTION_TIMEOUT = 20;
}
