// Stand-in for Mono.Android (Android.Runtime): the handle-ownership flag of the runtime constructors.
namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0 }
}
