/*
 * Turns a JSON item into a bindable filter entry that owns exactly one set bit in a fixed-length
 * bit mask, and raises PropertyChanged when its name changes. Unlike a raw name, FilterName always
 * returns text: a null or empty name gives a placeholder, and a long name is shortened.
 */
using System.Collections;
using System.ComponentModel;

public class VyrobceItem : INotifyPropertyChanged, IObjectFilter
{
    private string name;
    public BitArray BitMaskUnlimited { get; private set; }
    public short BitPosition { get; private set; }

    public VyrobceItem(int bitCount, short bitPosition, VyrobceItemJSON item)
    {
        this.BitPosition = bitPosition;
        this.BitMaskUnlimited = new BitArray(bitCount);
        // Example: bitCount 16 and bitPosition 5 set only index 5, while a position of 16 or any
        // negative value throws ArgumentOutOfRangeException.
        if (bitPosition >= 0 && bitPosition < bitCount)
        {
            this.BitMaskUnlimited.Set(bitPosition, true);
        }
        else
        {
            throw new ArgumentOutOfRangeException(nameof(bitPosition), "Bit position must be within the range of bit count.");
        }
        this.Name = item.Name;
        this.Id = item.Id;
    }

    public int Id { get; set; }

    public string Name
    {
        get => name;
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


            // A null or empty name returns a fixed placeholder text instead of reading Length.
            if (!String.IsNullOrEmpty(name))
            {

                // Names longer than 10 characters keep their first 10 characters plus "..", so 20
                // characters become 12.
                if (name.Length <= 10)
                    return name;

                //vrat der oreza≈Ñy text s ".." na konci
                return name.Substring(0, 10) + "..";
            }
            else
                return "Neuvedeno";

        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void NotifyPropertyChanged(string propertyName)
    {
        // The null-conditional call skips raising the event when there are no subscribers.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}

public class VyrobceItemJSON
{
    public int Id { get; set; }
    public string Name { get; set; }
}
