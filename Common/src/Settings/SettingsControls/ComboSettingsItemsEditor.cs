/*
 * Tells the property grid that this type editor opens a modal dialog. When the context, its
 * instance and the provider are all present, EditValue obtains the WinForms editor service, and it
 * always returns null as the edited value.
 */
using System; 
using System.Drawing.Design; 
using System.ComponentModel; 
using System.Windows.Forms; 
using System.Windows.Forms.Design;

namespace Common.Settings.SettingsControls
{
    public class ComboSettingsItemsEditor : UITypeEditor 
    { 
        public ComboSettingsItemsEditor() : base() { } 
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) 
        { 
            IWindowsFormsEditorService service; 
            if ((context != null) && (context.Instance != null) && (provider != null)) 
            { 
                // получение сервиса 
                service = (IWindowsFormsEditorService) 
                provider.GetService(typeof(IWindowsFormsEditorService)); 
            } 
            return null; 
        } 
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) 
        { 
            return UITypeEditorEditStyle.Modal; 
        } 
    } 
} 
