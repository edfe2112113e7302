// Stand-in for BarcodeScanning.Native.Maui: the camera view reports the codes the person scans (Detect).
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace BarcodeScanning
{
    public enum CameraFacing { Back, Front }

    public class BarcodeResult
    {
        public BarcodeResult(string displayValue) { DisplayValue = displayValue; }
        public string DisplayValue { get; }
    }

    public class OnDetectionFinishedEventArg : EventArgs
    {
        public OnDetectionFinishedEventArg(IReadOnlyList<BarcodeResult> barcodeResults) { BarcodeResults = barcodeResults; }
        public IReadOnlyList<BarcodeResult> BarcodeResults { get; }
    }

    /// <summary>
    /// The camera preview that scans codes while <see cref="CameraEnabled"/>. <see cref="Detect"/>
    /// is the camera seeing a code: it raises OnDetectionFinished with that code.
    /// </summary>
    public class CameraView : View
    {
        public static readonly BindableProperty CameraEnabledProperty =
            BindableProperty.Create(nameof(CameraEnabled), typeof(bool), typeof(CameraView), false);

        public static readonly BindableProperty CameraFacingProperty =
            BindableProperty.Create(nameof(CameraFacing), typeof(CameraFacing), typeof(CameraView), CameraFacing.Back);

        public bool CameraEnabled
        {
            get => (bool)GetValue(CameraEnabledProperty);
            set => SetValue(CameraEnabledProperty, value);
        }

        public CameraFacing CameraFacing
        {
            get => (CameraFacing)GetValue(CameraFacingProperty);
            set => SetValue(CameraFacingProperty, value);
        }

        public event EventHandler<OnDetectionFinishedEventArg> OnDetectionFinished;

        /// <summary>
        /// The camera sees a code with this text. Returns false, reporting nothing, while the camera
        /// is off or the view hidden.
        /// </summary>
        public bool Detect(string text)
        {
            if (!CameraEnabled || !IsVisible)
                return false;
            OnDetectionFinished?.Invoke(this, new OnDetectionFinishedEventArg(new[] { new BarcodeResult(text) }));
            return true;
        }
    }

    public static class Methods
    {
        /// <summary>Asks for the camera permission; true once granted.</summary>
        public static async Task<bool> AskForRequiredPermissionAsync()
        {
            try
            {
                var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
                if (status != PermissionStatus.Granted)
                    status = await Permissions.RequestAsync<Permissions.Camera>();
                return status == PermissionStatus.Granted;
            }
            catch (NotImplementedException)
            {
                // No permission system at all: nothing forbids the camera.
                return true;
            }
        }
    }
}
