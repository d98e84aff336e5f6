/*
 * Holds an unsigned 64-bit value kept within a minimum and maximum. The constructor starts the
 * value at the minimum and appends the range text to the description.
 */
using System;

namespace TalriTia.PropGrid
{
  /// <summary>
  /// Unsigned 64-bit integer property grid item.
  /// </summary>
  public class PropGridItemUInt64 : PropGridItemBase
  {
    public virtual ulong MinValue { get; set; }
    public virtual ulong MaxValue { get; set; }

    public PropGridItemUInt64(string category, string displayName, string description, uint pid, ulong min, ulong max) :
      base(category, displayName, description, pid)
    {
      MinValue = min;
      MaxValue = max;
      m_Value = MinValue;
      m_Description = description + PropGridHelper.RangeToStr(MinValue, MaxValue);
    }
    public override void SetValue(object component, object value)
    {
      // A value that fails conversion or falls outside the range is dropped with no change event;
      // for example, with range 1 to 10, setting 11 keeps the old value.
      try {
        ulong val = Convert.ToUInt64(value);
        if (val >= MinValue && val <= MaxValue) {
          m_Value = val;
          OnValueChanged(component, EventArgs.Empty);
        }
      } catch (Exception) {
      }
    }
  }
}
