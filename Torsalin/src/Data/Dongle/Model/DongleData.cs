/*
 * Holds a dongle record made of a string id, the encrypted bytes and an XML element, and can copy
 * itself with a separate XML tree.
 */
using System;
using System.Xml.Linq;
using System.Diagnostics.CodeAnalysis;

namespace Data.Dongle.Model
{
    /// <summary>
    /// Данные для записи на ключ
    /// </summary>
	public class DongleData: ICloneable
	{
		public string DongleDataId { get; set; }
		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		public byte[] EncryptedData { get; set; }
		public XElement Data { get; set; }
        #region ICloneable Members

        public object Clone() {
            DongleData DataValue = new DongleData();
            DataValue.DongleDataId = this.DongleDataId;
            // Formatting to text and parsing it again gives the copy its own XElement tree; Data
            // must not be null here, or Clone throws.
            DataValue.Data = XElement.Parse(this.Data.ToString());
            return DataValue;
        }

        #endregion
    }
}
