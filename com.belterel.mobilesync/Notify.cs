/*
 * Declares a callback type that takes one message string and returns nothing.
 */
namespace com.belterel.mobilesync
{
    public delegate void Notify(string message);
}
