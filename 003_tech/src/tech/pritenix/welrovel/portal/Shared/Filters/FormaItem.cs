/*
 * Wraps a FormaItemJSON record as a bindable filter entry that carries a one-hot bit mask. The
 * constructor sizes a BitArray to bitCount, sets only the bit at bitPosition, and then copies Name
 * and Id from the record. Name raises PropertyChanged only when its value actually changes, and
 * FilterName builds a display label from the same backing field, shortening long names.
 */
using System;
using System.Collections;
using System.ComponentModel;
using tech.pritenix.welrovel.contracts;

namespace tech.pritenix.welrovel.portal.Shared.Filters
{ 
    public class FormaItem : INotifyPropertyChanged,IObjectFilter
    {
        private string? name; // Volitelné - název formy
        private const int MaxLength = 18;

        /// <summary>
        /// The range check runs before Name and Id are copied, so a bad position fails before the
        /// record is read. For example, bitCount 8 with bitPosition 3 gives eight bits with only
        /// index 3 true, while bitPosition 8 throws.
        /// </summary>
        public FormaItem(int bitCount, short bitPosition,FormaItemJSON item)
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
        public int Id { get; set; } // Primární klíč formy
        public BitArray BitMaskUnlimited { get; private set; }
        public short BitPosition { get; private set; } // Pozice v řetězci

        public string? Name // Volitelné - název formy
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
        public string FilterName
        {
            get
            {
                
                // A 25-character name yields its first 18 characters plus "..", 20 characters in
                // all. A null or empty name yields the fixed label below.
                if (!string.IsNullOrEmpty(name))
                {
                    if (name.Length <= MaxLength)
                    {
                        return name;
                    }
                        return name.Substring(0, MaxLength) + "..";
                }
                else
                {
                    return "Neuvedeno";
                }
            }
        }
        public event PropertyChangedEventHandler? PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
