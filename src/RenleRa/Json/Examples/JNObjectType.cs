/*
 * Tells a base-class object from a subclass one; BaseClass is 0.
 */
using App.Data;

namespace RenleRa.Json.Examples {
    public enum JNObjectType {
        BaseClass,
        SubClass
    }
}
