using System;
using System.Diagnostics;

/// <summary>
/// Represents a positive or negative time interval.
/// </summary>
public struct TimeOffset : IEquatable<TimeOffset>, IComparable<TimeOffset>
{
	/// <summary>
	/// Stopwatch ticks per second; all conversions here divide or multiply by it.
	/// </summary>
	public static readonly long Frequency = Stopwatch.Frequency;

	//****************************************
	// Private members
	//****************************************

	// This are the ticks from Stopwatch.
	private long m_ticks;

	//****************************************
	// Public properties
	//****************************************

	public long StopwatchTicks => m_ticks;

	/// <summary>
	/// The interval in seconds.
	/// </summary>
	public double Seconds => m_ticks / (double)Frequency;

	/// <summary>
	/// The interval in milliseconds.
	/// </summary>
	public double Milliseconds => m_ticks / (double)Frequency * 1000.0;

	public float SecondsF => (float)Seconds;

	/// <summary>
	/// The interval in milliseconds.
	/// </summary>
	public float MillisecondsF => (float)Milliseconds;

	public TimeOffset Elapsed => ElapsedTime(this);

	public static TimeOffset Now => GetTimestamp();

	//****************************************
	// Public functions
	//****************************************

	private TimeOffset(long ticks)
	{
		m_ticks = ticks;
	}

	/// <summary>
	/// Returns true and restarts from now once more than the given seconds have passed since this
	/// timestamp; must be called on a variable, since it updates this.
	/// </summary>
	public bool Interval(float seconds)
	{
		var now = GetTimestamp();
		var delta = now - this;
		if (delta.SecondsF > seconds)
		{
			this = now;
			return true;
		}
		return false;
	}

	//****************************************
	// Public static functions
	//****************************************

	/// <summary>
	/// Gets a time offset representing current time.
	/// </summary>
	public static TimeOffset GetTimestamp()
	{
		return new TimeOffset(Stopwatch.GetTimestamp());
	}

	/// <summary>
	/// Gets a time offset between current time and a given reference time.
	/// </summary>
	public static TimeOffset ElapsedTime(TimeOffset startTime)
	{
		return GetTimestamp() - startTime;
	}

	/// <summary>
	/// A time offset from the elapsed time of a stopwatch.
	/// </summary>
	public static TimeOffset FromStopwatch(Stopwatch stopwatch)
	{
		return new TimeOffset(stopwatch.ElapsedTicks);
	}

	/// <summary>
	/// A time offset from the elapsed time of a stopwatch.
	/// </summary>
	public static TimeOffset FromStopwatchTicks(long ticks)
	{
		return new TimeOffset(ticks);
	}

	/// <summary>
	/// Creates a time interval that represents a specified number of seconds, where the specification is accurate to
	/// the nearest millisecond.
	/// </summary>
	public static TimeOffset FromSeconds(double seconds)
	{
		// Adds 0.5 before truncating to round to the nearest tick; for negative input this rounds
		// toward zero instead.
		return new TimeOffset((long)(seconds * Frequency + 0.5));
	}

	/// <summary>
	/// Creates a time interval that represents a specified number of milliseconds, where the specification is accurate
	/// to the nearest millisecond.
	/// </summary>
	public static TimeOffset FromMilliseconds(double milliseconds)
	{
		return new TimeOffset((long)((milliseconds * 0.001 * Frequency) + 0.5));
	}

	/// <summary>
	/// Creates a time interval that represents a specified number of milliseconds, where the specification is accurate
	/// to the nearest millisecond.
	/// </summary>
	public static TimeOffset FromMilliseconds(int milliseconds)
	{
		// Integer form truncates toward zero: at 10000000 ticks per second, 1 ms gives 10000
		// ticks.
		return new TimeOffset((milliseconds * Frequency) / 1000);
	}

	//****************************************
	// Public static members
	//****************************************

	public static readonly TimeOffset	Zero		= new TimeOffset(0);
	/// <summary>
	/// Adding or subtracting at these extremes wraps, since the operators do not check overflow.
	/// </summary>
	public static readonly TimeOffset	MinValue	= new TimeOffset(long.MinValue);
	public static readonly TimeOffset	MaxValue	= new TimeOffset(long.MaxValue);

	//****************************************
	// Public operators
	//****************************************
	#region Operators

	public static TimeOffset operator + (TimeOffset a, TimeOffset b)
	{
		return new TimeOffset(a.m_ticks + b.m_ticks);
	}

	public static TimeOffset operator - (TimeOffset a, TimeOffset b)
	{
		return new TimeOffset(a.m_ticks - b.m_ticks);
	}

	public int CompareTo(TimeOffset other)
	{
		return m_ticks.CompareTo(other.m_ticks);
	}

	public static bool operator < (TimeOffset a, TimeOffset b)
	{
		return a.m_ticks < b.m_ticks;
	}

	public static bool operator > (TimeOffset a, TimeOffset b)
	{
		return a.m_ticks > b.m_ticks;
	}

	public static bool operator <= (TimeOffset a, TimeOffset b)
	{
		return a.m_ticks <= b.m_ticks;
	}

	public static bool operator >= (TimeOffset a, TimeOffset b)
	{
		return a.m_ticks >= b.m_ticks;
	}

	public static bool operator == (TimeOffset left, TimeOffset right)
	{
		return left.Equals(right);
	}

	public static bool operator != (TimeOffset left, TimeOffset right)
	{
		return !(left == right);
	}

	public override string ToString()
	{
		return Seconds.ToString() + "s";
	}

	public override bool Equals(object obj)
	{
		if (obj is TimeOffset)
		{
			TimeOffset other = (TimeOffset)obj;
			return Equals(other);
		}

		return false;
	}

	public bool Equals(TimeOffset other)
	{
		return this.m_ticks == other.m_ticks;
	}

	public override int GetHashCode()
	{
		return (HashCode.Combine(m_ticks));
	}

	#endregion
}
