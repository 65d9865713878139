/*
 * Callback signature that passes a message string together with an integer level.
 */
namespace DorveTix.SSAS {
    public delegate void MessageDelegate(int level, string message);
}
