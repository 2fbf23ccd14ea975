using System;
namespace App.DragDrop {
    /// <summary> Constant classes with values needing to be accessible throughout all components over the application. </summary>
    internal static class ResourceKeys {
        /// <summary>
        /// The value comes from an encoded lookup and is computed once, when the class is first
        /// used.
        /// </summary>
        public static String PrimaryKey = StringDecoder.Decode(-1537764825);
        /// <summary>
        /// This is decoded by the same lookup as PrimaryKey, but from a different number, so the
        /// two keys are distinct values.
        /// </summary>
        public static String SecondaryKey = StringDecoder.Decode(-1537764769);
    }

}
