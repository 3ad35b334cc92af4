/*
 * Declares reusable delegate types grouped by return kind: int with one argument, void with zero
 * to six or eight arguments, string with two or four, bool with none, and a generic return type
 * with zero to four.
 */
namespace Interfaces
{
    /// <summary>
    /// Тип реализуемого метода (анонимного в том числе)
    /// Пример:
    /// IntTemplateDelegate(delegate(int param) {return param;});
    /// </summary>
    /// <typeparam name="inT"></typeparam>
    public delegate int IntTemplateDelegate<inT>(inT param);
    /// <summary>
    /// Тип реализуемого метода без возвращения значения (анонимного в том числе)
    /// Пример:
    /// SimpleTemplateDelegate(delegate(int param) {return;});
    /// </summary>
    /// <typeparam name="inT"></typeparam>
    public delegate void SimpleTemplateDelegate<inT>(inT param);

    /// <summary>
    /// These match the shapes of the framework Action and Func types but are separate types: a
    /// lambda converts to any of them, while an existing delegate instance must be wrapped to pass
    /// where another delegate type is expected.
    /// </summary>
    public delegate void SimpleTemplateDouble<inT1, inT2>(inT1 p1, inT2 p2);
    public delegate void SimpleTemplateTripple<inT1, inT2, inT3>(inT1 p1, inT2 p2, inT3 p3);
    public delegate void SimpleTemplateForth<inT1, inT2, inT3, inT4>(inT1 p1, inT2 p2, inT3 p3, inT4 p4);
    public delegate void SimpleTemplateFifth<inT1, inT2, inT3, inT4, inT5>(inT1 p1, inT2 p2, inT3 p3, inT4 p4, inT5 p5);
    public delegate void SimpleTemplateSixth<inT1, inT2, inT3, inT4, inT5, inT6>(inT1 p1, inT2 p2, inT3 p3, inT4 p4, inT5 p5, inT6 p6);
    public delegate void SimpleTemplateEighth<inT1, inT2, inT3, inT4, inT5, inT6, inT7, inT8>(inT1 p1, inT2 p2, inT3 p3, inT4 p4, inT5 p5, inT6 p6, inT7 p7, inT8 p8);

    public delegate string StringTemplateDouble<inT1, inT2>(inT1 p1, inT2 p2);
    public delegate string StringTemplateForth<inT1, inT2, inT3, inT4>(inT1 p1, inT2 p2, inT3 p3, inT4 p4);
    public delegate void SimpleDelegate();
    public delegate bool SimpleDelegateBoolRet();

    /// <summary>
    /// The return type is the first type argument here, the reverse of Func.
    /// </summary>
    public delegate retT SimpleRetTemplate0<retT>();
    public delegate retT SimpleRetTemplate<retT, par1>(par1 parameter);
    public delegate retT SimpleRetTemplate2<retT, par1, par2>(par1 parameter, par2 parameter2);
    public delegate retT SimpleRetTemplate3<retT, par1, par2, par3>(par1 parameter, par2 parameter2, par3 parameter3);
    /// <summary>
    /// Takes three parameters like SimpleRetTemplate3, yet instances of the two types are not
    /// assignable to each other.
    /// </summary>
    public delegate retT SimpleRetTemplate4<retT, par1, par2, par3>(par1 parameter1, par2 parameter2, par3 parameter3);
    public delegate retT SimpleRetTemplate5<retT, par1, par2, par3, par4>(par1 parameter1, par2 parameter2, par3 parameter3, par4 parameter4);

}
