using System;
using System.IO;

namespace SevenZip
{
	public interface ICodeProgress
	{
		/// <summary>
		/// Running totals; Int64 keeps sizes past 2 GB, and in and out differ under compression.
		/// </summary>
		void SetProgress(Int64 inSize, Int64 outSize);
	};
  
  /// <summary>
  /// Provides a set of methods that support setting coding parameters.
  /// </summary>
  public interface ISetCoderProperties
  {
    /// <summary>
    /// Parallel arrays: properties[i] is the value for propIDs[i], so both need the same length.
    /// </summary>
    void SetCoderProperties(CoderPropID[] propIDs, object[] properties);
  };
  
  /// <summary>
  /// Provides a set of methods to support setting encoding parameters.
  /// </summary>
  public interface IWriteCoderProperties
  {
    /// <summary>
    /// Writes encoding parameters to the specified output stream.
    /// </summary>
    /// <param name="outStream">
    /// The output <see cref="Stream" /> to which the encoding parameters will be written.
    /// </param>
    void WriteCoderProperties(System.IO.Stream outStream);
  }

  /// <summary>
  /// Provides a set of methods that support setting decoder parameters.
  /// </summary>
  public interface ISetDecoderProperties
  {
    /// <summary>
    /// Sets the decoding properties.
    /// </summary>
    /// <param name="properties">Encoded stream properties. Specific for every compression method.</param>
    void SetDecoderProperties(byte[] properties);
  }
}
