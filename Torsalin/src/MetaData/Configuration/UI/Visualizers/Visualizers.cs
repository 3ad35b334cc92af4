/*
 * Defines the concrete visualizers, each a BaseVisualizer subtype with its own display settings.
 * Each Clone follows the same path: CloneBaseVisualizer, or CloneComboBoxVisualizer on top of it
 * for combo boxes, builds the new instance and copies the shared fields, and then the subclass
 * copies its own. Nested data definitions and combo items are cloned, while the selection grid and
 * the combo DisplayMembers list are shared by reference.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Torsalin.MetaData.Configuration.DOD;
using Torsalin.MetaData.Configuration.DOD.Rules;
using Torsalin.MetaData.Configuration.Grid;
using Torsalin.MetaData.Interfaces;

namespace Torsalin.MetaData.Configuration.UI.Visualizers
{
	[DataContract, RegisterAsKnownType]
	public class CheckBoxVisualizer : BaseVisualizer
	{
		public override IVisualizer Clone()
		{
			return CloneBaseVisualizer<CheckBoxVisualizer>();
		}
	}

	[DataContract]
	public class ComboBoxDataSourceVisualizer : ComboBoxVisualizer
	{
		[DataMember]
		public IDataDefinition DataSourсe { get; set; }

		public override IVisualizer Clone()
		{
			var ret = CloneComboBoxVisualizer<ComboBoxDataSourceVisualizer>();
			// DataSourсe is cloned through its own Clone, so it must be non-null when Clone runs.
			ret.DataSourсe = DataSourсe.Clone();
			return ret;
		}
	}


	[DataContract]
	public class ComboBoxItemsVisualizer : ComboBoxVisualizer
	{
		[DataMember]
		[SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
		public List<ComboBoxItem> Items { get; set; }

		public ComboBoxItemsVisualizer()
		{
			Items = new List<ComboBoxItem>();
		}

		public override IVisualizer Clone()
		{
			var ret = CloneComboBoxVisualizer<ComboBoxItemsVisualizer>();
			// The copy starts with an empty Items list from its constructor. Each source item is
			// cloned and appended, so both lists end up the same length but hold separate item
			// objects.
			Items.ForEach(it => ret.Items.Add(it.Clone()));
			return ret;
		}
	}

	[DataContract]
	public class ComboBoxItem
	{
		[DataMember]
		public string Value { get; set; }
		[DataMember]
		public string Name { get; set; }

		public ComboBoxItem()
		{
			// The parameterless constructor fills in a fixed default value and name pair, which
			// Clone then overwrites with the source's values.
			Value = "-1";
			Name = "не задано";
		}

		public ComboBoxItem(string value, string name)
		{
			Value = value;
			Name = name;
		}

		public ComboBoxItem Clone()
		{
			return new ComboBoxItem {Name = Name, Value = Value};
		}
	}

	/// <summary>
	/// DataSourceDefinition and DataValueDefinition are listed so that the IDataDefinition members
	/// of combo subclasses can deserialize.
	/// </summary>
	[DataContract]
	[KnownType(typeof(DataSourceDefinition))]
	[KnownType(typeof(DataValueDefinition))]
	public abstract class ComboBoxVisualizer : BaseVisualizer
	{
		[DataMember]
		public string ValueMember { get; set; }
		[DataMember]
		[SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
		public IList<string> DisplayMembers { get; set; }
		[DataMember]
		public string Dod { get; set; }
		[DataMember]
		public bool CanBeNull { get; set; }

		public ComboBoxVisualizer()
		{
			// ValueMember starts as an empty string rather than null, and null selections are
			// allowed by default.
			ValueMember = "";
			CanBeNull = true;
			DisplayMembers = new List<string>();
		}

		/// <summary>
		/// Copies the base fields and the combo fields. The DisplayMembers list is shared by
		/// reference, not copied.
		/// </summary>
		public T CloneComboBoxVisualizer<T>() where T : ComboBoxVisualizer, new()
		{
			var ret = CloneBaseVisualizer<T>();
			ret.ValueMember = ValueMember;
			ret.CanBeNull = CanBeNull;
			ret.DisplayMembers = DisplayMembers;
			ret.Dod = Dod;
			return ret;
		}
	}

	[DataContract]
	public class CoordinateVisualizer : BaseVisualizer
	{
		[DataMember]
		public string Type { get; set; }

		public override IVisualizer Clone()
		{
			var ret = CloneBaseVisualizer<CoordinateVisualizer>();
			ret.Type = Type;
			return ret;
		}
	}

	[DataContract]
	public class DateTimeVisualizer : BaseVisualizer
	{
		[DataContract]
		public enum DateTimeFormat : short
		{
			[EnumMember] Date,
			[EnumMember] DateTime,
			[EnumMember] DateLongTime,
			[EnumMember] Time,
			[EnumMember] LongTime
		}

		[DataMember]
		public DateTimeFormat Format { get; set; }

		public override IVisualizer Clone()
		{
			var ret = CloneBaseVisualizer<DateTimeVisualizer>();
			ret.Format = Format;
			return ret;
		}
	}

	[DataContract]
	public class ImageVisualizer : BaseVisualizer
	{
		[DataMember]
		public IDataDefinition DataSource { get; set; }
		[DataMember]
		public int Width { get; set; }
		[DataMember]
		public int Height { get; set; }

		public override IVisualizer Clone()
		{
			var ret = CloneBaseVisualizer<ImageVisualizer>();
			// DataSource is cloned through its own Clone, so it must be non-null here.
			ret.DataSource = DataSource.Clone();
			ret.Width = Width;
			ret.Height = Height;
			return ret;
		}
	}

	[DataContract]
	public class InvisibleVisualizer : BaseVisualizer
	{
		public override IVisualizer Clone()
		{
			return CloneBaseVisualizer<InvisibleVisualizer>();
		}
	}

	[DataContract]
	public class LabelVisualizer : BaseVisualizer
	{
		[DataMember]
		public HorizontalAlignment HorizontalAlignment { get; set; }
		[DataMember]
		public VerticalAlignment VerticalAlignment { get; set; }

		public override IVisualizer Clone()
		{
			var ret = CloneBaseVisualizer<LabelVisualizer>();
			ret.HorizontalAlignment = HorizontalAlignment;
			ret.VerticalAlignment = VerticalAlignment;
			return ret;
		}
	}

	[DataContract]
	public class NumericBoxVisualizer : BaseVisualizer
	{
		
		/// <summary>
		/// Incrememt and FormatString carry no DataMember, so the data-contract serializer skips
		/// them. Only Clone carries them over.
		/// </summary>
		private double _incrememt = 1.0;

		public double Incrememt
		{
		    get { return _incrememt; }
		    set { _incrememt = value; }
		}

		public string FormatString { get; set; }


		public override IVisualizer Clone()
		{
			var ret = CloneBaseVisualizer<NumericBoxVisualizer>();
			ret.Incrememt = Incrememt;
			ret.FormatString = FormatString;
			return ret;
		}
	}

	[DataContract]
	public class SelectionBoxVisualizer : BaseVisualizer
	{
		/// <summary>
		/// Grid has no DataMember, so serialization leaves it out.
		/// </summary>
		public IGridConfiguration Grid { get; set; }

		public override IVisualizer Clone()
		{
			var ret = CloneBaseVisualizer<SelectionBoxVisualizer>();
			// The grid configuration is shared, not copied, so the original and the clone point to
			// the same grid object.
			ret.Grid = Grid;
			return ret;
		}
	}

	[DataContract]
	public class TextBoxVisualizer : BaseVisualizer
	{
		/// <summary>
		/// IsMultiLine and Height carry no DataMember, so Clone copies them but serialization does
		/// not.
		/// </summary>
		public bool IsMultiLine { get; set; }
		public int? Height { get; set; }

		public override IVisualizer Clone()
		{
			var ret = CloneBaseVisualizer<TextBoxVisualizer>();
			ret.IsMultiLine = IsMultiLine;
			ret.Height = Height;
			return ret;
		}
	}
}
