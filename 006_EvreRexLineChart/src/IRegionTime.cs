/*
 * Two typed region classes expose the base class's untyped StartValue and EndValue as DateTime
 * bounds or long bounds. Each getter replaces a null value with the type's default
 * (DateTime.MinValue or 0) and stores it before returning. Each setter raises OnPropertyChanged
 * only when the value actually changes. The ShouldSerialize/Reset pairs let the Windows Forms
 * designer skip persisting those defaults and restore them. NewInstance returns an empty instance
 * of the same concrete type.
 */
using System;
using EvreRex.Common.Layout;

namespace EvreRex.LineChart
{
	#region RegionDateTime
	/// <summary>
	///  Definition of a contiguous region referenced by TimeX axis.
	/// </summary>
	public class RegionDateTime : EvreRex.LineChart.Region
	{
		#region Constructors
		public RegionDateTime()
		{
		}
		
		public RegionDateTime(string Name) : base(Name)
		{
		}
		#endregion
	
		#region Accessors
		public virtual DateTime RegionStart
		{
			get
			{
				// A null start is replaced by new DateTime() and stored back, so the cast below
				// never sees null and later reads return the same value.
				if(StartValue==null)
					StartValue = new DateTime();
				return (DateTime)StartValue;
			}

			set
			{
				// The comparison goes through the getter, so assigning the default to a never-set
				// start raises no change notification.
				if(RegionStart != value)
				{
					StartValue = value;
					OnPropertyChanged("RegionStart");
				}
			}
		}

		protected virtual bool ShouldSerializeRegionStart()
		{
			return RegionStart != new DateTime(); 
		}

		protected virtual void ResetRegionStart()
		{
			RegionStart = new DateTime();
		}

		public virtual DateTime RegionEnd
		{
			get
			{
				if(EndValue==null)
					EndValue = new DateTime();
				return (DateTime)EndValue;
			}

			set
			{
				if(RegionEnd != value)
				{
					EndValue = value;
					OnPropertyChanged("RegionEnd");
				}
			}
		}

		protected virtual bool ShouldSerializeRegionEnd()
		{
			return RegionEnd != new DateTime(); 
		}

		protected virtual void ResetRegionEnd()
		{
			RegionEnd = new DateTime();
		}
		#endregion

		internal override Region NewInstance
		{
			get
			{
				return new RegionDateTime();
			}
		}
	}
	#endregion

	#region RegionDouble
	/// <summary>
	/// Definition of a contiguous region referenced by Double axis.
	/// </summary>
	public class RegionLong: EvreRex.LineChart.Region
	{
		#region Constructors
		public RegionLong()
		{
		}
		
		public RegionLong(string Name) : base(Name)
		{
		}
		#endregion
	
		#region Accessors
		public virtual long RegionStart
		{
			get
			{
				// The same lazy default as the DateTime version, with 0 standing in for a missing
				// start.
				if(StartValue==null)
					StartValue = new Int64();
				return (Int64)StartValue;
			}

			set
			{
				if(RegionStart != value)
				{
					StartValue = value;
					OnPropertyChanged("RegionStart");
				}
			}
		}

		protected virtual bool ShouldSerializeRegionStart()
		{
			return RegionStart != new Int64(); 
		}

		protected virtual void ResetRegionStart()
		{
			RegionStart = new Int64();
		}

		public virtual long RegionEnd
		{
			get
			{
				if(EndValue==null)
					EndValue = new Int64();
				return (Int64)EndValue;
			}

			set
			{
				if(RegionEnd != value)
				{
					EndValue = value;
					OnPropertyChanged("RegionEnd");
				}
			}
		}

		protected virtual bool ShouldSerializeRegionEnd()
		{
			return RegionEnd != new Int64(); 
		}

		protected virtual void ResetRegionEnd()
		{
			RegionEnd = new Int64();
		}
		#endregion

		internal override Region NewInstance
		{
			get
			{
				return new RegionLong();
			}
		}
	}
	#endregion
}
