/*
 * Holds a Key, an ActualKey and a Value as strings and raises PropertyChanged on each assignment,
 * so a bound view refreshes whenever any of the three is set.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace NovusLauncher;

public class ConfigOption : INotifyPropertyChanged
{
    private string _key;
    private string _actualkey;
    private string _value;

    public string Key
    {
        get => _key;
        set
        {
            _key = value;
            OnPropertyChanged();
        }
    }
    public string ActualKey
    {
        get => _actualkey;
        set
        {
            _actualkey = value;
            OnPropertyChanged();
        }
    }

    public string Value
    {
        get => _value;
        set
        {
            _value = value;
            OnPropertyChanged();
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName fills name with the calling setter's property, such as "Value". The setters
    /// raise the event even when the new value equals the old one.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string name = null)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
