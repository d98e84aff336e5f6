/*
 * Represents property-grid entries as descriptors that keep their own value instead of reading it
 * from a component. A PropGridItemBase starts with itself as value, and because it is also an
 * ICustomTypeDescriptor, the grid asks that value for its properties and receives the child
 * descriptors, which is how nesting works. Subclasses fix the value type and bounds and attach
 * TypeConverter attributes; the converters turn edited text into values (decimal separator, SI
 * prefixes) and supply drop-down lists. Range-checked setters drop rejected input without raising
 * a change event.
 */
namespace TalriTia.PropGrid {

public class PropGridItemBase : System.ComponentModel.PropertyDescriptor, System.ComponentModel.ICustomTypeDescriptor {
	public System.Collections.ArrayList Childs {
		get { return m_Childs; }
	}
	/// <summary>
	/// Null until the first AddChild; that null state is what GetProperties and
	/// PropGridHelper.SelectFirstEditable read as having no children.
	/// </summary>
	protected System.Collections.ArrayList m_Childs;

	public object Value {
		get { return m_Value; }
	}
	protected object m_Value;

	public override string Category {
		get { return m_Category; }
	}
	protected string m_Category;

	public override string DisplayName {
		get { return m_DisplayName; }
	}
	protected string m_DisplayName;

	public override string Description {
		get { return m_Description; }
	}
	protected string m_Description;

	public uint ID {
		get { return m_ID; }
	}
	uint m_ID;

	/// <summary>
	/// No owning component type; values live in the descriptor, so the component arguments below
	/// are not read.
	/// </summary>
	public override System.Type ComponentType {
		get { return null; }
	}

	public override bool IsReadOnly {
		get { return m_IsReadOnly; }
	}
	protected bool m_IsReadOnly;

	/// <summary>
	/// Follows the runtime type of the stored value: for the base class that is the descriptor's
	/// own type, and it is null only after a null value was stored.
	/// </summary>
	public override System.Type PropertyType {
		get {
			if (null != m_Value)
				return m_Value.GetType();
			return null;
		}
	}

	public PropGridItemBase(string category, string displayName, string description, uint pid)
		: base(displayName, null) {
		m_Category = category;
		m_DisplayName = displayName;
		m_Description = description;
		m_ID = pid;

		// With itself as value, the grid expands the item through the ICustomTypeDescriptor
		// members below.
		m_Value = this;
	}

	public void AddChild(PropGridItemBase property) {
		if (null == property)
			return;

		// The expandable converter is attached once, on the first child, so leaf items get no
		// expand button.
		if (null == m_Childs) {
			AddAttribute(new System.ComponentModel.TypeConverterAttribute(GetExpandableConverter()));
			m_Childs = new System.Collections.ArrayList();
		}
		m_Childs.Add(property);
	}

	public void ClearChilds() {
		if (null != m_Childs)
			m_Childs.Clear();
	}

	public void SetReadOnly(bool readOnly) {
		m_IsReadOnly = readOnly;
	}

	public virtual void SetValue(object value) {
		// Virtual dispatch reaches the subclass overrides, so their range checks apply here too.
		SetValue(null, value);
	}

	/// <summary>
	/// Subclasses can return another converter type; it is read only when the first child is added.
	/// </summary>
	protected virtual System.Type GetExpandableConverter() {
		return typeof(SimpleExpandableConverter);
	}

	protected void AddAttribute(System.Attribute attribute) {
		// Builds a copy one element longer and assigns it back, so earlier attributes are kept and
		// the new one comes last.
		System.Attribute[] newArray = new System.Attribute[this.AttributeArray.Length + 1];
		this.AttributeArray.CopyTo(newArray, 0);
		newArray[this.AttributeArray.Length] = attribute;
		this.AttributeArray = newArray;
	}

	#region System.ComponentModel.PropertyDescriptor interface
	public override bool CanResetValue(object component) {
		return false;
	}
	public override void ResetValue(object component) {
	}

	/// <summary>
	/// component is ignored; every caller sees the value stored in this descriptor.
	/// </summary>
	public override object GetValue(object component) {
		return m_Value;
	}

	public override void SetValue(object component, object value) {
		m_Value = value;
		// Raises the ValueChanged handlers registered for this component through AddValueChanged.
		OnValueChanged(component, System.EventArgs.Empty);
	}

	public override bool ShouldSerializeValue(object component) {
		return false;
	}
	#endregion System.ComponentModel.PropertyDescriptor interface

	#region System.ComponentModel.ICustomTypeDescriptor interface
	public virtual object GetPropertyOwner(System.ComponentModel.PropertyDescriptor pd) {
		return this;
	}

	public string GetClassName() {
		return System.ComponentModel.TypeDescriptor.GetClassName(this, true);
	}
	public System.ComponentModel.AttributeCollection GetAttributes() {
		return System.ComponentModel.TypeDescriptor.GetAttributes(this, true);
	}
	public string GetComponentName() {
		return System.ComponentModel.TypeDescriptor.GetComponentName(this, true);
	}
	public System.ComponentModel.TypeConverter GetConverter() {
		return System.ComponentModel.TypeDescriptor.GetConverter(this, true);
	}
	public System.ComponentModel.EventDescriptor GetDefaultEvent() {
		return System.ComponentModel.TypeDescriptor.GetDefaultEvent(this, true);
	}
	public System.ComponentModel.PropertyDescriptor GetDefaultProperty() {
		return System.ComponentModel.TypeDescriptor.GetDefaultProperty(this, true);
	}
	public System.ComponentModel.EventDescriptorCollection GetEvents(System.Attribute[] attributes) {
		return System.ComponentModel.TypeDescriptor.GetEvents(this, attributes, true);
	}
	public System.ComponentModel.EventDescriptorCollection GetEvents() {
		return System.ComponentModel.TypeDescriptor.GetEvents(this, true);
	}

	/// <summary>
	/// Copies the children into a fresh array on each call and returns an empty collection when
	/// none were ever added; the attribute-filtered overload below ignores its filter and returns
	/// the same.
	/// </summary>
	public System.ComponentModel.PropertyDescriptorCollection GetProperties() {
		if (null == m_Childs)
			return new System.ComponentModel.PropertyDescriptorCollection(new System.ComponentModel.PropertyDescriptor[0]);

		System.ComponentModel.PropertyDescriptor[] props = new System.ComponentModel.PropertyDescriptor[m_Childs.Count];
		m_Childs.CopyTo(props, 0);
		return new System.ComponentModel.PropertyDescriptorCollection(props);
	}
	public System.ComponentModel.PropertyDescriptorCollection GetProperties(System.Attribute[] attributes) {
		return GetProperties();
	}
	#endregion System.ComponentModel.ICustomTypeDescriptor interface
}


public class PropGridItemDouble : PropGridItemBase {
	public virtual double MinValue {
		get; set;
	}
	public virtual double MaxValue {
		get; set;
	}

	public PropGridItemDouble(string category, string displayName, string description, uint pid, double min, double max)
		: base(category, displayName, description, pid) {
		// Bounds are set before the value, so the item starts at MinValue boxed as double, and
		// PropertyType reports double.
		this.MinValue = min;
		this.MaxValue = max;
		m_Value = this.MinValue;

		// Rebuilds the description with the bounds appended, e.g. "Gain" with 0 and 10 becomes
		// "Gain [0 : 10]".
		m_Description = description + PropGridHelper.RangeToStr(MinValue, MaxValue);

		AddAttribute(new System.ComponentModel.TypeConverterAttribute(typeof(PropGridPropDoubleConverter)));
	}

	public override void SetValue(object component, object value) {
		try {
			// Strings are parsed in the current culture. A value that cannot be converted, or lies
			// outside [MinValue, MaxValue], is dropped without an event: with bounds 0 and 10, 12
			// is ignored while 10 is stored.
			double dVal = System.Convert.ToDouble(value);
			if (dVal >= MinValue && dVal <= MaxValue) {
				m_Value = dVal;
				OnValueChanged(component, System.EventArgs.Empty);
			}
		} catch (System.Exception) {
		}
	}

	/// <summary>
	/// Only one direction is applied per culture. With "." as separator, "1,5" becomes "1.5"; with
	/// "," as separator, "1.5" becomes "1,5".
	/// </summary>
	public static string AdjustDecimalSeparator(string value) {
		string currSep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
		if ("." == currSep)
			return value.Replace(",", currSep);

		return value.Replace(".", currSep);
	}
}

public class PropGridPropDoubleConverter : System.ComponentModel.DoubleConverter {
	/// <summary>
	/// Returns the adjusted string, not a double; SetValue later converts it. Non-string input
	/// makes the cast or Replace throw, and the base DoubleConverter handles it instead.
	/// </summary>
	public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
		try {
			return PropGridItemDouble.AdjustDecimalSeparator((string)value);
		} catch (System.Exception) {
		}
		return base.ConvertFrom(context, culture, value);
	}
}

public class PropGridItemSInt64 : PropGridItemBase {
	public virtual long MinValue {
		get; set;
	}
	public virtual long MaxValue {
		get; set;
	}

	public PropGridItemSInt64(string category, string displayName, string description, uint pid, long min, long max)
		: base(category, displayName, description, pid) {
		this.MinValue = min;
		this.MaxValue = max;
		// Starts at MinValue boxed as long. No converter attribute is added, so the grid picks one
		// from that type.
		m_Value = this.MinValue;

		m_Description = description + PropGridHelper.RangeToStr(MinValue, MaxValue);
	}

	public override void SetValue(object component, object value) {
		try {
			// A fractional string makes Convert.ToInt64 throw, while a double input is rounded.
			// Failures and out-of-range values leave the stored value unchanged, silently.
			long lVal = System.Convert.ToInt64(value);
			if (lVal >= MinValue && lVal <= MaxValue) {
				m_Value = lVal;
				OnValueChanged(component, System.EventArgs.Empty);
			}
		} catch (System.Exception) {
		}
	}
}

public class PropGridItemString : PropGridItemBase {
	public PropGridItemString(string category, string displayName, string description, uint pid)
		: base(category, displayName, description, pid) {
		// The empty string makes PropertyType report string, so the grid edits the value as text.
		m_Value = string.Empty;
	}
}

public class PropGridItemPrefixSI : PropGridItemDouble {
	public string UnitName {
		get { return m_UnitName; }
	}
	private string m_UnitName = string.Empty;

	public PropGridItemPrefixSI(string category, string displayName, string description, uint pid, double min, double max, string unitName)
		: base(category, displayName, description, pid, min, max) {
		m_UnitName = unitName;
		// Replaces the plain-number description set by the base constructor with prefixed bounds:
		// min 0.002 and max 5000 with unit "V" give " [2 mV : 5 kV]".
		m_Description = AddPropValRange(description);
		AddAttribute(new System.ComponentModel.TypeConverterAttribute(typeof(PropGridPropPrefixSIConverter)));
	}

	private string AddPropValRange(string description) {
		string minValue = PropGridPropPrefixSIConverter.ConvertToSIPrefixed(MinValue, m_UnitName);
		string maxValue = PropGridPropPrefixSIConverter.ConvertToSIPrefixed(MaxValue, m_UnitName);
		return description + " [" + minValue + " : " + maxValue + "]";
	}

}

class PropGridPropPrefixSIConverter : System.ComponentModel.DoubleConverter {

	/// <summary>
	/// Parses the edited text directly; non-string input throws from the cast.
	/// </summary>
	public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
		return ConvertFromSIPrefixed((string)value);
	}

	public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destType) {
		// Formatting needs the unit, so it is read from the descriptor being edited. Other
		// descriptors, or a value that is not a boxed double, get the value back unchanged.
		PropGridItemPrefixSI siStyle = context.PropertyDescriptor as PropGridItemPrefixSI;
		if (null != siStyle) {
			try {
				return ConvertToSIPrefixed((double)value, siStyle.UnitName);
			} catch (System.Exception) {
			}
		}
		return value;
	}

	/// <summary>
	/// Splits at the first character above '9'. Everything before it is the number, parsed in the
	/// current culture. With no such character the whole string is parsed. If the string starts
	/// with one, the result is 0. The prefix scales the number only when at least two characters
	/// follow, e.g. "2 MHz" gives 2e6. Unknown letters leave the number as parsed.
	/// An 'e' or 'E' after the number and before a digit or sign is its exponent, not the exa prefix.
	/// </summary>
	public static double ConvertFromSIPrefixed(string sValue) {
		sValue = PropGridItemDouble.AdjustDecimalSeparator(sValue);
		int pos = 0;
		// Every character at or below '9' counts as part of the number, so spaces, signs, '.' and
		// ',' stay in it. For example, "1.5e3k" skips the 'e' because '3' follows, stops at 'k',
		// and returns 1500 unscaled because only one character follows.
		for (; pos < sValue.Length; pos++) {
			if (sValue[pos] <= '9')
				continue;
			if (pos > 0 && ('e' == sValue[pos] || 'E' == sValue[pos]) && pos + 1 < sValue.Length && "+-0123456789".IndexOf(sValue[pos + 1]) >= 0)
				continue;
			break;
		}

		if (pos >= sValue.Length)
			return System.Convert.ToDouble(sValue);
		else if (0 == pos)
			return 0.0;

		double dRet = System.Convert.ToDouble(sValue.Remove(pos));
		sValue = sValue.Remove(0, pos).TrimStart();
		if (sValue.Length > 1) {
			// Case matters for M/m, P/p, Z/z and Y/y, which are distinct prefixes; T, G, K and E
			// accept either case, and u, n, f and a only lowercase.
			switch (sValue[0]) {
				case 'T':
				case 't':
					dRet *= 1e12;
					break;

				case 'G':
				case 'g':
					dRet *= 1e9;
					break;

				case 'M':
					dRet *= 1e6;
					break;

				case 'k':
				case 'K':
					dRet *= 1e3;
					break;

				case 'm':
					dRet *= 1e-3;
					break;

				case 'u':
					dRet *= 1e-6;
					break;

				case 'n':
					dRet *= 1e-9;
					break;

				case 'p':
					dRet *= 1e-12;
					break;

				case 'P':
					dRet *= 1e15;
					break;

				case 'f':
					dRet *= 1e-15;
					break;

				case 'a':
					dRet *= 1e-18;
					break;

				case 'z':
					dRet *= 1e-21;
					break;

				case 'Z':
					dRet *= 1e21;
					break;

				case 'y':
					dRet *= 1e-24;
					break;

				case 'Y':
					dRet *= 1e24;
					break;

				case 'e':
				case 'E':
					dRet *= 1e18;
					break;
			}
		}

		return dRet;
	}

	public static string ConvertToSIPrefixed(double dValue, string unitName) {
		string sNeg = string.Empty;
		string sPrefix = string.Empty;
		double r = dValue;
		// The sign is split off so the search runs on the magnitude, and "-" is prepended at the
		// end.
		if (dValue < 0.0) {
			dValue = -dValue;
			sNeg = "-";
		}

		if (dValue < 1.0) {
			//If it's zero, we're all done.
			if (0 == dValue) {
				return sNeg + "0 " + unitName;
			}

			//Alternatively, if it's less than one, it will have to be y, z, a, f, p, n, u, or m.
			r = dValue * 1e24;
			if (r < 1000) {
				//yocto, 10^-24
				sPrefix = "y";
			} else {
				r = dValue * 1e21;
				if (r < 1000) {
					//zepto, 10^-21
					sPrefix = "z";
				} else {
					r = dValue * 1e18;
					if (r < 1000) {
						//atto, 10^-18
						sPrefix = "a";
					} else {
						r = dValue * 1e15;
						if (r < 1000) {
							//femto, 10^-15
							sPrefix = "f";
						} else {
							r = dValue * 1e12;
							if (r < 1000) {
								//pico, 10^-12
								sPrefix = "p";
							} else {
								r = dValue * 1e9;
								if (r < 1000) {
									//nano, 10^-9
									sPrefix = "n";
								} else {
									r = dValue * 1e6;
									if (r < 1000) {
										//micro, 10^-6
										sPrefix = "u";
									} else {
										//milli, 10^-3
										r = dValue * 1e3;
										sPrefix = "m";
									}
								}
							}
						}
					}
				}
			}
		} else {
			//First we will check the powers of 10^24
			r = dValue / 1e24;
			if (r >= 1) {
				//yotta, 10^24
				sPrefix = "Y";
			} else {
				r = dValue / 1e21;
				if (r >= 1) {
					//zetta, 10^21
					sPrefix = "Z";
				} else {
					r = dValue / 1e18;
					if (r >= 1) {
						//exa, 10^18
						sPrefix = "E";
					} else {
						r = dValue / 1e15;
						if (r >= 1) {
							//peta, 10^15
							sPrefix = "P";
						} else {
							r = dValue / 1e12;
							if (r >= 1) {
								//tera, 10^12
								sPrefix = "T";
							} else {
								r = dValue / 1e9;
								if (r >= 1) {
									//giga, 10^9
									sPrefix = "G";
								} else {
									r = dValue / 1e6;
									if (r >= 1) {
										//mega, 10^6
										sPrefix = "M";
									} else {
										r = dValue / 1e3;
										if (r >= 1) {
											//kilo, 10^3
											sPrefix = "k";
										} else {
											r = dValue;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		// Convert.ToString formats in the current culture, the same culture whose separator
		// AdjustDecimalSeparator uses when the text is parsed back.
		return sNeg + System.Convert.ToString(r) + " " + sPrefix + unitName;
	}
}

class SimpleExpandableConverter : System.ComponentModel.ExpandableObjectConverter {
	public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destType) {
		// The parent row always shows "..."; its children appear when it is expanded.
		return "...";
	}
}

public class PropGridItemEnum : PropGridItemBase {
	public PropGridItemEnum(string category, string displayName, string description, uint pid, object enumerator)
		: base(category, displayName, description, pid) {
		// A null enumerator becomes an empty string; otherwise PropertyType follows the given
		// object's type, so an enum value is edited as that enum.
		m_Value = (null != enumerator) ? enumerator : string.Empty;
	}
}

public class PropGridItemEnumEx : PropGridItemBase {
	public System.Array Enumerator {
		get; set;
	}
	public bool Exclusive {
		get; set;
	}

	public PropGridItemEnumEx(string category, string displayName, string description, uint pid, System.Array enumerator, bool exclusive) : base(category, displayName, description, pid) {
		Enumerator = enumerator;
		Exclusive = exclusive;

		// The value starts as the text of the first element, and the drop-down converter is
		// attached only when that element exists; an empty or null list leaves a plain empty
		// string.
		if (null != enumerator && enumerator.Length > 0 && null != enumerator.GetValue(0)) {
			m_Value = enumerator.GetValue(0).ToString();
			AddAttribute(new System.ComponentModel.TypeConverterAttribute(typeof(PropGridPropEnumExConverter)));
		} else
			m_Value = string.Empty;
	}

	public int GetItemIndex(object item) {
		if (null == item || null == Enumerator)
			return -1;

		string itemText = item.ToString();
		for (int index = 0; index < Enumerator.Length; ++index) {
			// Elements are matched by ToString text, so the first element with equal text wins.
			if (itemText == Enumerator.GetValue(index).ToString())
				return index;
		}

		return -1;
	}

	public bool SetSelectedItem(int item) {
		if (item < 0 || null == Enumerator || item >= Enumerator.Length)
			return false;

		// Stores the element itself rather than its text, and raises no change event, unlike
		// SetValue.
		m_Value = Enumerator.GetValue(item);
		return true;
	}

	public int GetSelectedItem() {
		// Returns -1 when the value's text matches no element.
		return GetItemIndex(m_Value);
	}
}

class PropGridPropEnumExConverter : System.ComponentModel.StringConverter {
	public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context) {
		return true;
	}

	public override bool GetStandardValuesExclusive(System.ComponentModel.ITypeDescriptorContext context) {
		// Without an EnumEx descriptor the list is treated as exclusive; with Exclusive false the
		// user may type text outside the list.
		PropGridItemEnumEx enumStyle = context.PropertyDescriptor as PropGridItemEnumEx;
		if (null == enumStyle)
			return true;
		return enumStyle.Exclusive;
	}

	public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context) {
		var enumStyle = context.PropertyDescriptor as PropGridItemEnumEx;
		// Without a list the result is null, so no standard values are offered.
		if (null != enumStyle && null != enumStyle.Enumerator)
			return new System.ComponentModel.TypeConverter.StandardValuesCollection(enumStyle.Enumerator);
		return null;
	}
}

} // namespace TalriTia.PropGrid
