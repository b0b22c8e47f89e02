namespace FenroTix
{
	/// <summary>
	/// This interface enables fenroTix to dynamically request an updated serial number.  This can be useful for different types of server-side caching functions
	/// </summary>
	public interface IFenroTixSerialNumberStore
	{
		/// <summary>
		/// Gets or sets the serial number.
		/// </summary>
		/// <value>
		/// The serial number.
		/// </value>
		string SerialNumber { get; set; }
		/// <summary>
		/// Gets the preview certificate.
		/// </summary>
		/// <value>
		/// The preview certificate.
		/// </value>
		string PreviewCertificate { get; }
	}
}
