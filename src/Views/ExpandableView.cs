/*
 * A summary that shows or hides its details when tapped.
 */
namespace SOLDETRO.Views;

public class ExpandableView : ContentView
{
    /// <summary>
    /// Setting either Summary or Details rebuilds the whole layout, so the two can be assigned in
    /// either order.
    /// </summary>
    public static readonly BindableProperty SummaryProperty =
        BindableProperty.Create(nameof(Summary), typeof(View), typeof(ExpandableView), propertyChanged: (b, o, n) => ((ExpandableView)b).Build());

    public static readonly BindableProperty DetailsProperty =
        BindableProperty.Create(nameof(Details), typeof(View), typeof(ExpandableView), propertyChanged: (b, o, n) => ((ExpandableView)b).Build());

    public View Summary { get => (View)GetValue(SummaryProperty); set => SetValue(SummaryProperty, value); }
    public View Details { get => (View)GetValue(DetailsProperty); set => SetValue(DetailsProperty, value); }

    readonly StackLayout layout = new StackLayout();
    readonly TapGestureRecognizer tap = new TapGestureRecognizer();

    public ExpandableView()
    {
        // The one tap recognizer toggles whatever Details is current, so replacing Details needs
        // no re-wiring.
        tap.Tapped += (s, e) => { if (Details != null) Details.IsVisible = !Details.IsVisible; };
        Content = layout;
    }

    void Build()
    {
        layout.Children.Clear();
        if (Summary != null)
        {
            // Removing before adding keeps the recognizer attached only once when Build runs again
            // for the same Summary, for example after Details changes.
            Summary.GestureRecognizers.Remove(tap);
            Summary.GestureRecognizers.Add(tap);
            layout.Children.Add(Summary);
        }
        if (Details != null)
        {
            // Each rebuild collapses the details, so assigning a new Summary or Details hides them
            // again.
            Details.IsVisible = false;
            layout.Children.Add(Details);
        }
    }
}
