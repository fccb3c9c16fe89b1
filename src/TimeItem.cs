/*
 * A time point, made of an index and a whole number of seconds, used for markers and scripts, with
 * the time also given in 100-nanosecond ticks.
 */
namespace LectionEncoder2
{
	//==========================================================================
	// Временный итем для Markers и Scripts
	//==========================================================================
	//
	public struct TimeItem
	{	
		//======================================================================
		// Public
		//======================================================================
		//
		public int Index;
		public int TimeSeconds;
		public ulong TimeTicks
		{
			get
			{
				// The cast to ulong comes before the multiplication, so the product is not
				// computed in int: 90 seconds give 900,000,000 ticks, and 215 seconds would
				// already exceed Int32.MaxValue.
				return ((ulong) this.TimeSeconds) * 10000000;
			}
		}
		//======================================================================
		// Constructor
		//======================================================================
		//
		public TimeItem(int Index, int TimeSeconds)
		{
			this.Index = Index;
			this.TimeSeconds = TimeSeconds;
		}
	}
}
