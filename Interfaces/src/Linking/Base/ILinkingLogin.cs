/*
 * Holds a login ID and its abonent ID, both as settable strings.
 */
using Interfaces;


namespace Linking.Base
{
    public interface ILinkingLogin
    {
        string ID { get; set; }
        string AbonentID { get; set; }

    }


}
