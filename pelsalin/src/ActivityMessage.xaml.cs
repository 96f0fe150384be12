/*
 * A layout view that, each time its binding context changes while the read-card element is
 * visible, starts a pulsing scale animation on that element.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace pelsalin
{
   [XamlCompilation(XamlCompilationOptions.Compile)]
   public partial class ActivityMessage : StackLayout
   {
      #region constructor
      public ActivityMessage()
      {
         InitializeComponent();
      }
      #endregion

      #region overrides
      protected override void OnBindingContextChanged() {
         base.OnBindingContextChanged();
         if (xStartReadingCardUiCmd.IsVisible) {
            Animation anim = new Animation();
            // Each cycle grows the element from scale 1 to 1.2 in its first half and shrinks it
            // back to 1 in the second.
            anim.Add(0.0, 0.5, new Animation(v => xStartReadingCardUiCmd.Scale = v, 1, 1.2, Easing.SpringIn));
            anim.Add(0.5, 1, new Animation(v => xStartReadingCardUiCmd.Scale = v, 1.2, 1, Easing.SpringOut));
            // A 4000 ms cycle at 16 ms frames; the repeat callback always returns true, so the
            // pulse restarts without end.
            anim.Commit(this, "AnimReadCard", 16, 4000, null,
                        (v, c) => { },
                        () => true);
         }
      }
      #endregion
   }
}
