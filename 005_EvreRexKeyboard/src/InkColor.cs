/*
 * Holds four colors for a keyboard ink style, each raising PropertyChanged when set. For XML, each
 * Color is excluded and paired with an int property carrying its ARGB value, so the serializer
 * writes and reads integers and the setters rebuild the Color. ToString picks a label from whether
 * the middle two colors are empty.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Xml.Serialization;

namespace EvreRex.Keyboard
{
    [Serializable]
    public class InkColor : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null check skips raising the event when no handler is subscribed.
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
        private Color m_Color1;
         [XmlIgnore]
         [ExcludeFromSerialization]
        public Color Color1
        {
            get { return this.m_Color1; }
            set
            {


                this.m_Color1 = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs("Color1"));
            }
        }

         /// <summary>
         /// XML form of Color1: ToArgb packs alpha, red, green and blue into one int, and the
         /// setter goes through Color1, so loading a document also raises PropertyChanged.
         /// </summary>
         [XmlElement]
         public int SerializeColor1
         {
             get { if (this.Color1 != null) return this.Color1.ToArgb(); else return 0; }
             set { this.Color1 =Color.FromArgb(value); }
         }
              
            private Color m_Color2;
             [ExcludeFromSerialization]
             [XmlIgnore]
         public Color Color2
        {
            get { return this.m_Color2; }
            set
            {


                this.m_Color2 = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Color2"));
            }
        }

             /// <summary>
             /// Same ARGB round trip as SerializeColor1, for Color2.
             /// </summary>
             [XmlElement]
             public int SerializeColor2
             {
                 get { if (this.Color2 != null) return this.Color2.ToArgb(); else return 0; }
                 set { this.Color2 = Color.FromArgb(value); }
             }
             

        private Color m_Color3;
         [XmlIgnore]
         [ExcludeFromSerialization]
        public Color Color3
        {
            get { return this.m_Color3; }
            set
            {


                this.m_Color3 = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Color3"));
            }
        }

         /// <summary>
         /// Same ARGB round trip as SerializeColor1, for Color3.
         /// </summary>
         [XmlElement]
         public int SerializeColor3
         {
             get { if (this.Color3 != null) return this.Color3.ToArgb(); else return 0; }
             set { this.Color3 = Color.FromArgb(value); }
         }

        private Color m_Color4;
         [XmlIgnore]
         [ExcludeFromSerialization]
        public Color Color4
        {
            get { return this.m_Color4; }
            set
            {


                this.m_Color4 = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Color4"));
            }
        }

         /// <summary>
         /// Same ARGB round trip as SerializeColor1, for Color4.
         /// </summary>
         [XmlElement]
         public int SerializeColor4
         {
             get { if (this.Color4 != null) return this.Color4.ToArgb(); else return 0; }
             set { this.Color4 = Color.FromArgb(value); }
         }

         /// <summary>
         /// XmlSerializer needs a public parameterless constructor, and all four colors start as
         /// Color.Empty.
         /// </summary>
         public InkColor()
        {
        }

        /// <summary>
        /// Assigning through the properties raises PropertyChanged, but no handler can be attached
        /// yet.
        /// </summary>
        public InkColor(Color aColor1, Color aColor2, Color aColor3, Color aColor4)
        {
            this.Color1 = aColor1;
            this.Color2 = aColor2;
            this.Color3 = aColor3;
            this.Color4 = aColor4;
        }

        public override string ToString()
        {
            // If either Color2 or Color3 is Color.Empty, the label names a Color1-to-Color4
            // gradient. Only with both set does it return "Vista Colors".
            if (this.m_Color2.Equals(Color.Empty) || this.m_Color3.Equals(Color.Empty))
                return "Gradient Colors (Color1 -> Color4)";
            return "Vista Colors";
        }

        /// <summary>
        /// Builds a new instance with the same four colors; handlers subscribed to PropertyChanged
        /// are not carried over.
        /// </summary>
        public InkColor Clone()
        {
            return new InkColor(this.Color1, this.Color2, this.Color3, this.Color4);
        }
    }
}
