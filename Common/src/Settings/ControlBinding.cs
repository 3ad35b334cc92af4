/*
 * Pairs a property name with a one-way flag; the constructor sets only the name, which leaves
 * IsOneWay false.
 */
using System;
using System.Windows.Forms;

namespace Common.Settings
{
    public class ControlBinding
    {
    public String PropertyName { get; set; }
    public bool IsOneWay { get; set; }

    public ControlBinding(string PropName)
    {
        this.PropertyName = PropName;
    }
    }
}
