/*
 * Defines an argument exception that carries the device type number of a packet that was not
 * recognised. The type code is kept in one field, which only the constructors taking a type set.
 * It is appended to the message in hex when non-zero, and it is written to and read back from
 * serialization data as a hex string, so it survives serialization.
 */
using System;
using System.Text;
using System.Security.Permissions;
using System.Runtime.Serialization;
using System.Globalization;

namespace CYVENIA.Meteo.Service
{
    /// <summary>
    /// Собственное исключение о том, что пакет не опознан.
    /// Передает номер типа устройства.
    /// </summary>
    [Serializable]
    public sealed class ArgumentOtherDeviceException : ArgumentException, ISerializable
    {
        private int m_device_type;

        /// <summary>
        /// Геттер будет возвращать тип устройства
        /// </summary>
        public int DeviceType
        {
            get { return m_device_type; }
        }

        public override string Message
        {
            get 
            {
                // A zero device type means no type was given, since the constructors without a
                // type leave the field at its default, so the plain message is returned unchanged.
                if (m_device_type == 0) return base.Message;
                
                StringBuilder sb = new StringBuilder(base.Message);
                // Example: type 26 appends " (Device Type = 0x1A)" and a line break to the base
                // message; "X2" pads to at least two hex digits, so 5 becomes 0x05.
                sb.AppendFormat(" (Device Type = {0}){1}", "0x" + m_device_type.ToString("X2"), Environment.NewLine);
                return sb.ToString();
            }
        }

        public ArgumentOtherDeviceException()
            : base("The packet is not appropriate.")
        { }

        public ArgumentOtherDeviceException(string message)
            : base(message)
        { }

        public ArgumentOtherDeviceException(string message, Exception innerException)
            : base(message, innerException)
        { }

        /// <param name="type">Номер типа устройства</param>
        public ArgumentOtherDeviceException(string message, int type)
            :this(message)
        {
            m_device_type = type;
        }

        /// <summary>
        /// Конструктор исключения с передачей номера типа устройства и исключения
        /// </summary>
        /// <param name="type">Номер типа устройства</param>
        /// <param name="innerException">"внутренее" исключение</param>
        public ArgumentOtherDeviceException(string message, int type, Exception innerException)
            : this(message, innerException)
        {
            m_device_type = type;
        }

        private ArgumentOtherDeviceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reverses GetObjectData: the value was stored as a hex string without a "0x" prefix,
            // so it is parsed with the hex number style, turning "1A" back into 26.
            m_device_type = Int32.Parse(info.GetString("DeviceType"), NumberStyles.HexNumber);
        }
        
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Stored as a hex string rather than an int, so the serialization constructor must
            // parse it back with the hex style, and both sides must use the same key.
            info.AddValue("DeviceType", m_device_type.ToString("X2"));
        }
    }
}
