/*
 * The event source of EventTest: one event without and one with a string argument.
 */
namespace Unity.Components.Events.Test
{
    public class Father
    {
        public WeakEvent Event = new WeakEvent();
        public WeakEvent<string> EventString = new WeakEvent<string>();
    }
}
