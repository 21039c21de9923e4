/*
 * Holds the JSON reply of the first-time and synchronisation calls, including a nested status
 * code.
 */
namespace HMark.SignIn
{
    public class StructFirstTime
    {
        public int code { get; set; }

        public string message { get; set; }

        public StructData data { get; set; }
    }

    public class StructData
    {
        public string code { get; set; }
    }
}
