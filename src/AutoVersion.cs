/*
 * Holds one compile-time string constant for code in the Network namespace.
 */
namespace Network
{
    class AutoVersion
    {
        /// <summary>
        /// As a const, this value is embedded into referencing assemblies when they compile.
        /// </summary>
        public const string BUILD_DATA = "2024.07.11";
    }
}
