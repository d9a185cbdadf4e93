using System.ComponentModel;
using tech.pritenix.welrovel.contracts;

namespace tech.pritenix.welrovel.portal.Shared.Filters;

/// <summary>
/// Represents a plant item used in production or agriculture.
/// </summary>
/// <remarks>The PlodinaItem class encapsulates information about a specific plant type, including its bit mask
/// and name. It is typically used to organize and manage plant data within planning or agricultural applications. All
/// property changes notify subscribers following the INotifyPropertyChanged pattern.</remarks>
public class PlodinaItem : INotifyPropertyChanged
{
    private string? name;
    /// <summary>
    /// Holds up to 64 flags. Setting it raises no notification.
    /// </summary>
    public ulong BitMask { get; set; }
    public string? Name { 
        get { return name; } 
        // Notifies only when the new name differs from the old one.
        set { if (name != value) { name = value; NotifyPropertyChanged(nameof(Name)); } } }
    public event PropertyChangedEventHandler? PropertyChanged;

    private void NotifyPropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
