/*
 * Base of the view models: a bindable Title with property change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace SOLDETRO.ViewModels;

public class BaseViewModel : ObservableObject
{
    string title = string.Empty;
    public string Title
    {
        get => title;
        set => SetProperty(ref title, value);
    }
}
