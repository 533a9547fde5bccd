/*
 * Represents one named field of a packet: its position (Offset, Count), a string Value with an
 * optional Description, and child segments handed to the base class. DisplayText is built on first
 * read from Description, Name and Value. It is cached and cleared whenever Description or Value
 * really changes, so ToString stays cheap. GetValue turns the string Value into a typed value
 * through the component-model type converter.
 */
using System;
using System.ComponentModel;

namespace Solveto.Net.Packets
{
    #region PacketSegment
    [Serializable]
    public class PacketSegment : PacketBase
    {
        private string _Name;
        private string _Description;
        private int _Offset;
        private int _Count;
        private string _Value;
        [NonSerialized]
        private string _DisplayText;

        public PacketSegment(string name, PacketSegmentCollection segments)
            : base(segments)
        {
            // Name is set only here, so it never needs to clear the cached display text.
            _Name = name;
        }

        public string Name
        {
            get { return _Name; }
        }

        public string Description
        {
            get { return _Description; }
            set
            {
                if (value == _Description)
                    return;

                _Description = value;
                InvalidateDisplayText();
            }
        }

        /// <summary>
        /// Offset and Count do not feed DisplayText, so changing them leaves the cache alone.
        /// </summary>
        public int Offset
        {
            get { return _Offset; }
            set { _Offset = value; }
        }

        public int Count
        {
            get { return _Count; }
            set { _Count = value; }
        }

        public override string ToString()
        {
            return DisplayText;
        }

        public string Value
        {
            get { return _Value; }
            set
            {
                // Assigning an equal string returns early and keeps the cached display text.
                if (value == _Value)
                    return;

                _Value = value;
                InvalidateDisplayText();
            }
        }

        /// <summary>
        /// Uses the TypeDescriptor converter for T, so GetValue&lt;int&gt;() on a Value of "42"
        /// returns 42. Conversion errors are logged with T's full name and rethrown. A type whose
        /// converter cannot read strings gets a NotSupportedException, which is thrown outside the
        /// try and so is not logged.
        /// </summary>
        public T GetValue<T>()
        {
            var s = Value;

            try
            {
                var c = TypeDescriptor.GetConverter(typeof (T));
                if (c != null)
                {
                    if (c.CanConvertFrom(typeof (String)))
                    {
                        var o = c.ConvertFrom(s);
                        return (T) o;
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Fail(ex, typeof (T).FullName);
                throw;
            }

            throw new NotSupportedException(string.Format("Convert to {0} from string not supported", typeof(T).FullName));
        }

        private void InvalidateDisplayText()
        {
            _DisplayText = null;
        }

        public string DisplayText
        {
            get
            {
                if (_DisplayText == null)
                    UpdateDisplayText();

                return _DisplayText;
            }
        }

        /// <summary>
        /// Description wins when it is non-empty. Otherwise Name "Len" with Value "12" gives
        /// "Len=12", and an empty Name gives the Value alone. The two-character texts backslash-r
        /// and backslash-n become real CR and LF before trimming, so such a sequence at the end of
        /// a Value is trimmed away. Null text becomes empty, so DisplayText is never null.
        /// </summary>
        private void UpdateDisplayText()
        {
            string text = Description;
            if (String.IsNullOrEmpty(text))
            {
                text = Name;
                if (String.IsNullOrEmpty(text))
                    text = Value;
                else
                    text = text + "=" + Value;
            }

            if (text != null)
                text = text.Replace("\\r", "\r").Replace("\\n", "\n").Trim();
            else
                text = String.Empty;

            _DisplayText = text;
        }
    }
    #endregion
}
