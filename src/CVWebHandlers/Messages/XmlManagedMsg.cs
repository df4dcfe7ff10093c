using System;
using System.Collections.Concurrent;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace XmlManagedMsg
{
    /// <summary>Base of the request messages</summary>
    public class ProcessingInfoBase
    {
        /// <summary>Who sends the request</summary>
        public CvEntitiesMsg.ProcessingInstructionInfo processinginstructioninfo { get; set; }
    }

    /// <summary>Writes a message as XML whose root element names it (CVGuiMsg.GenericResp: CVGui_GenericResp)</summary>
    public static class XMLEncoder
    {
        private static readonly ConcurrentDictionary<Type, XmlSerializer> serializers = new ConcurrentDictionary<Type, XmlSerializer>();

        internal static XmlSerializer Serializer(Type type)
        {
            return serializers.GetOrAdd(type, t => new XmlSerializer(t, new XmlRootAttribute(t.Namespace.Replace("Msg", "") + "_" + t.Name)));
        }

        /// <summary>Encodes a message</summary>
        public static string encode(object message)
        {
            StringWriter writer = new StringWriter();
            Serializer(message.GetType()).Serialize(writer, message);
            return writer.ToString();
        }
    }

    /// <summary>Reads a message from XML written by XMLEncoder</summary>
    public static class XMLDecoder
    {
        /// <summary>Decodes a message, its type found from the root element</summary>
        public static object ReadXml(string xml)
        {
            using XmlReader reader = XmlReader.Create(new StringReader(xml));
            reader.MoveToContent();
            string[] root = reader.LocalName.Split('_', 2);
            Type type = typeof(XMLDecoder).Assembly.GetType(root[0] + "Msg." + root[1], true);
            return XMLEncoder.Serializer(type).Deserialize(reader);
        }
    }
}
