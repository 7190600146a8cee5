using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Data
{
	/// <summary>
	/// A persistent interface representing a field from a (composer) database.
	/// To retrieve a populated field, use a <c>TdbFieldAccessor</c> object.
	/// As textual data, fields come in two main flavors:
	/// <ul>
	///   <li>Text fields which are freetext searchable</li>
	///   <li>Phrase fields which are not freetext searchable</li>
	/// </ul>
	/// There are also several derived field types with special indexing
	/// and sorting functionality:
	/// <ul>
	///   <li>Date fields which can be divided into several parts</li>
	///   <li>Time fields which can be divided into several parts</li>
	///   <li>Integer fields which are numerical</li>
	///   <li>Float fields which are also numerical</li>
	/// </ul>
	/// Fields can have multiple values. This can be set up per field on the site design,
	/// but have also to be requested explicitly from the host.
	/// Text fields and phrase fields are checking and converting character set when importing/exporting data.
	/// </summary>
	/// <remarks>
	/// To enable a treatment of very large fields, fields describe only very little of the level of value
	/// they were populated with. 
	/// They can represent one of three possible states and they in addition knows if the fields has been 
	/// changed since last import.
	/// Fields can return one or more values. Values are 0-based indexed. A field can also have one
	/// single empty value. This is not the same as a field which doesn't have a value at all.
	/// If a value at a given index has not yet been set the default value for the type will be used
	/// instead (empty string for text and phrase, 0 for numerical and current date and time for date and time). 
	/// To convert a string value into some of the other derived types you must use <c>TdbTypeConverter</c>.
	/// </remarks>
	[CLSCompliant(true)]
  public interface TdbField : TelraNo.Trip.Obsaria.Utils.DOMSink
  {
    /// <summary>
    /// Name and Type are read-only, so a field keeps its identity while its values change.
    /// </summary>
    string                    Name              { get; }
    TdbFieldType              Type              { get; }
    /// <summary>
    /// OriginalValues keeps the values as imported, so Changed can compare them against Values.
    /// </summary>
    IList<string>             OriginalValues    { get; }
    IList<string>             Values            { get; }
    /// <summary>
    /// Counts stored values. A single empty value gives 1, which is not the same as no value at all
    /// (0).
    /// </summary>
    int                       ValueCount        { get; }
    int                       FieldSize         { get; }
    /// <summary>
    /// Partial means the host sent only part of the data, so Values may not hold the full content.
    /// </summary>
    bool                      Partial           { get; }
    bool                      Changed           { get; }
    /// <summary>
    /// Indexed access to a value. The remarks say an unset index yields the type's default rather
    /// than failing.
    /// </summary>
    string                    this[int index]   { get; set; }
    /// <summary>
    /// Settable so a field can be attached to or moved between components.
    /// </summary>
    TdbComponent              OwnerComponent    { get; set; }

    /// <summary>
    /// Builds this field's XML element inside req, using the session's settings; update selects
    /// update output rather than full output.
    /// </summary>
    XmlElement serialize(TdbSession session, XmlDocument req, bool update);

    /// <summary>
    ///	Removes all field values.
    /// </summary>
    void Clear();

    /// <summary>
    ///	Gets the value of the field at the specified index.
    /// </summary>
    ///	<param name="index">The index of the field value to lookup.</param>
    ///	<returns>The String value at <paramref name="index"/></returns>
    string GetValue(int index);

    /// <summary>
    ///	Sets the value at the specified index.
    /// </summary>
    ///	<param name="index">The index of the value to set.</param>
    ///	<param name="val">The value to set.</param>
    ///	<remarks>
    /// If you set a value to a larger index than the current valuecount it will get returned
    /// as empty strings at the indexes in between these indexes.
    /// </remarks>
    void SetValue(int index, string val);

    /// <summary>
    /// Appends a value to the field.
    /// </summary>
    ///	<param name="val">The value to append.</param>
    void AppendValue(string val);

    /// <summary>
    /// Appends a collection of values to the field.
    /// </summary>
    ///	<param name="values">The values to append.</param>
    void AppendValues(IEnumerable<string> values);

    /// <summary>
    /// Inserts a value to the field at the specified index.
    /// </summary>
    ///	<param name="index">The index to insert at.</param>
    ///	<param name="val">The value to insert.</param>
    void InsertValue(int index, string val);

    /// <summary>
    /// Inserts a collection of values to the field at the specified index.
    /// </summary>
    ///	<param name="index">The index to insert at.</param>
    ///	<param name="values">The values to insert.</param>
    void InsertValues(int index, IEnumerable<string> values);

    /// <summary>
    /// Removes a value at the specified index.
    /// </summary>
    ///	<param name="index">The index of the value to remove.</param>
    void RemoveValue(int index);

    /// <summary>
    ///	Get the type of TdbField the current TdbField is.
    /// </summary>
    ///	<returns>
    ///	The type that represents the underlying type the current <c>TdbField</c>.
    /// </returns>
    Type GetType();

  }
}
