/*
 * Wraps a RozhodnutiItemJSON record as a bindable filter entry with a one-hot BitArray, built as
 * in FormaItem: bitCount bits with only bitPosition set. A position outside 0 to bitCount - 1
 * throws ArgumentOutOfRangeException. Name notifies subscribers only on a real change.
 */
using System;
using System.Collections;
using System.ComponentModel;
using tech.pritenix.welrovel.contracts;

namespace tech.pritenix.welrovel.portal.Shared.Filters
{
    public class RozhodnutiItem : INotifyPropertyChanged,IObjectFilter
    {
        private string? name;

        /// <summary>
        /// Name is assigned before any handler can attach, so construction raises no event.
        /// </summary>
        public RozhodnutiItem(int bitCount, short bitPosition, RozhodnutiItemJSON item)
        {
            BitPosition = bitPosition;
            BitMaskUnlimited = new BitArray(bitCount);
            if (bitPosition >= 0 && bitPosition < bitCount)
            {
                BitMaskUnlimited.Set(bitPosition, true); // Set the bit at the specified position to true
            }
            else
            {
                throw new ArgumentOutOfRangeException(nameof(bitPosition), "Bit position must be within the range of bit count.");
            }
            Name = item.Name;
            Id = item.Id;
        }
        public int Id { get; set; }
        public BitArray BitMaskUnlimited { get; private set; }
        public short BitPosition { get; private set; } // Pozice v řetězci

        public string? Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    NotifyPropertyChanged(nameof(Name));
                }
            }
        }

        /// <summary>
        /// Unlike FormaItem, returns the name as stored, with no shortening and no fallback label.
        /// </summary>
        public string FilterName {
            get 
            { 
                return name; 
            } 
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
