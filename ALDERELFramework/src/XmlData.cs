/*
 * Reads the child elements of the element the reader stands on, handing each one's name to the
 * caller, which reads or skips it; the data classes' ReadXml rest on it.
 */
namespace ALDEREL.Framework
{
	using System;
	using System.Xml;

	static class XmlData
	{
		public static void ReadElements(XmlReader reader, Action<string> readElement)
		{
			reader.MoveToContent();
			if (reader.IsEmptyElement) { reader.Read(); return; }
			reader.ReadStartElement();
			while (reader.MoveToContent() == XmlNodeType.Element)
			{
				readElement(reader.LocalName);
			}
			reader.ReadEndElement();
		}
	}
}
