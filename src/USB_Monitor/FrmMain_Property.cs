/*
 * Declares the delegates that worker threads use to change a control's text or colour through
 * Invoke, a set of static transfer-size counters, and LanguageCtrl, which translates a form's user
 * interface from a ResourceManager. Translation starts at SetText_Controls with a Controls
 * collection and walks down the tree. Ordinary controls recurse into their children, while menu
 * strips and tool strips hand their items to the item-level methods, which in turn recurse into
 * drop-down items. Every lookup goes through GetText with a key made of the control or item name
 * plus ".Text" or ".ToolTipText". Where no translation exists, the current text is left unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeviceCtrl;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Text;
using USB_Monitor.Properties;
using System.Globalization;

namespace USB_Monitor
{
    /// <summary>
    /// Lets a worker thread set a control's text through Invoke.
    /// </summary>
    public delegate void TextChange_CallBack(Control mControl, string mData);

    /// <summary>
    /// Lets a worker thread set a control's background colour through Invoke.
    /// </summary>
    public delegate void ColorChange_CallBack(Control mControl, System.Drawing.Color mColor);

    /// <summary>
    /// These counters are static, so there is one copy for the whole process, and nothing in this
    /// class updates them.
    /// </summary>
    public class gInfo
    {
        public static int FileTotalSzie { get; set; }

        public static int SentSzie { get; set; }

        public static int ReturnSzie { get; set; }
    }

    public class LanguageCtrl
    {
        /// <summary>
        /// This is the source for every lookup, and it must be set (as the constructor does) before
        /// any SetText method runs, or GetText throws.
        /// </summary>
        public System.Resources.ResourceManager rm { get; set; }

        /// <summary>
        /// 當找不到對應語言翻譯時，讓程式關聯至英文的翻譯檔
        /// </summary>
        private System.Globalization.CultureInfo CultureInfo_Eng = new System.Globalization.CultureInfo("en-US");

        public LanguageCtrl( System.Resources.ResourceManager rm_Form )
        {
            this.rm = rm_Form;
        }

        /// <summary>
        /// 翻譯指定元件
        /// </summary>
        /// <param name="controls">要翻譯的元件</param>
        public void SetText_Controls( System.Collections.IList controls )
        {
            // The foreach casts each element to Control, so the list passed in must hold only
            // controls, such as a form's Controls collection.
            foreach( System.Windows.Forms.Control subControl in controls )
            {
                string subTxt;

                subTxt = GetText( subControl.Name + ".Text" );

                // An empty result means neither the current culture nor English had the key, so
                // the designer text stays.
                if( !string.IsNullOrEmpty( subTxt ) )
                {
                    subControl.Text = subTxt;
                }

                // MenuStrip is tested before ToolStrip because a MenuStrip is also a ToolStrip,
                // and the tool-strip branch does not descend into menu items.
                if( subControl is System.Windows.Forms.MenuStrip )
                {
                    SetText_MenuStrip( ( System.Windows.Forms.MenuStrip )subControl );
                }
                else if( subControl is System.Windows.Forms.ToolStrip )
                {
                    SetText_ToolStrip( ( System.Windows.Forms.ToolStrip )subControl );
                }
                else if( subControl is System.Windows.Forms.ContextMenuStrip )
                {
                    SetText_ContextMenuStrip( ( System.Windows.Forms.ContextMenuStrip )subControl );
                }
                else
                {                    
                    // Only controls that are not handled as strips recurse into their child
                    // controls, so panels, group boxes and tab pages nested at any depth are
                    // translated.
                    SetText_Controls( subControl.Controls );
                }
            }
        }

        private void SetText_MenuStrip( System.Windows.Forms.MenuStrip mMenuStrip )
        {
            for( int i = 0 ; i < mMenuStrip.Items.Count ; i++ )
            {
                string Txt = GetText( mMenuStrip.Items[i].Name + ".Text" );

                if( !string.IsNullOrEmpty( Txt ) )
                {
                    mMenuStrip.Items[i].Text = Txt;
                }

                if( mMenuStrip.Items[i] is System.Windows.Forms.ToolStripMenuItem )
                {
                    SetText_ToolStripMenuItem( ( System.Windows.Forms.ToolStripMenuItem )mMenuStrip.Items[i] );
                }
            }
        }

        /// <summary>
        /// Tool strip items are only checked for buttons and split buttons; other item types get
        /// their own text and nothing more.
        /// </summary>
        private void SetText_ToolStrip( System.Windows.Forms.ToolStrip mToolStrip )
        {
            for( int i = 0 ; i < mToolStrip.Items.Count ; i++ )
            {
                string Txt = GetText( mToolStrip.Items[i].Name + ".Text" );

                if( !string.IsNullOrEmpty( Txt ) )
                {
                    mToolStrip.Items[i].Text = Txt;
                }

                // Buttons additionally get their tooltip translated, while split buttons get their
                // tooltip and their drop-down items handled together.
                if( mToolStrip.Items[i] is System.Windows.Forms.ToolStripButton )
                {
                    SetText_ToolStripButton_Tooltip( ( System.Windows.Forms.ToolStripButton )mToolStrip.Items[i] );
                }
                else if( mToolStrip.Items[i] is System.Windows.Forms.ToolStripSplitButton )
                {
                    SetText_ToolStripSplitButton( ( System.Windows.Forms.ToolStripSplitButton )mToolStrip.Items[i] );
                }
            }
        }

        #region ToolStrip/ToolStripMenuItem裡的ChildControls也要翻譯

        /// <summary>
        /// 翻譯ToolStripSplitButton
        /// </summary>
        /// <param name="mToolStripSplitButton"></param>
        private void SetText_ToolStripSplitButton( System.Windows.Forms.ToolStripSplitButton mToolStripSplitButton )
        {
            string TxtTooltip;

            // The split button's own text was already set by SetText_ToolStrip, so only its
            // tooltip is looked up here before the drop-down items.
            TxtTooltip = GetText( mToolStripSplitButton.Name + ".ToolTipText" );

            if( !string.IsNullOrEmpty( TxtTooltip ) )
            {
                mToolStripSplitButton.ToolTipText = TxtTooltip;
            }

            //再翻譯Dropdown項目
            for( int i = 0 ; i < mToolStripSplitButton.DropDownItems.Count ; i++ )
            {
                // The same variable now holds each drop-down item's ".Text" translation rather
                // than a tooltip.
                TxtTooltip = GetText( mToolStripSplitButton.DropDownItems[i].Name + ".Text" );

                if( !string.IsNullOrEmpty( TxtTooltip ) )
                {
                    mToolStripSplitButton.DropDownItems[i].Text = TxtTooltip;
                }

                if( mToolStripSplitButton.DropDownItems[i] is System.Windows.Forms.ToolStripButton )
                {
                    SetText_ToolStripButton_Tooltip( ( System.Windows.Forms.ToolStripButton )mToolStripSplitButton.DropDownItems[i] );
                }
                else if( mToolStripSplitButton.DropDownItems[i] is System.Windows.Forms.ToolStripMenuItem )
                {
                    SetText_ToolStripMenuItem( ( System.Windows.Forms.ToolStripMenuItem )mToolStripSplitButton.DropDownItems[i] );
                }
            }
        }

        /// <summary>
        /// 翻譯ToolStripButton的ToolTipTest
        /// </summary>
        /// <param name="mButtonX"></param>
        private void SetText_ToolStripButton_Tooltip( System.Windows.Forms.ToolStripButton mButtonX )
        {
            string TxtTooltip;

            //1:先找ToolTipText
            TxtTooltip = GetText( mButtonX.Name + ".ToolTipText" );

            if( !string.IsNullOrEmpty( TxtTooltip ) )
            {
                mButtonX.ToolTipText = TxtTooltip;
                // The first key spelling that yields text wins. The second attempt differs only in
                // letter case, which matters because ResourceManager lookups are case-sensitive by
                // default. If neither yields text, the existing tooltip is kept.
                return;
            }

            //2:找不到再找TooltipText
            TxtTooltip = GetText( mButtonX.Name + ".TooltipText" );
            if( !string.IsNullOrEmpty( TxtTooltip ) )
            {
                mButtonX.ToolTipText = TxtTooltip;
                return;
            }
        }

        private void SetText_ToolStripMenuItem( System.Windows.Forms.ToolStripMenuItem mMenuItem )
        {
            for( int i = 0 ; i < mMenuItem.DropDownItems.Count ; i++ )
            {
                // GetText never returns null because it falls back to an empty string, which is
                // why Txt.Contains below needs no null check.
                string Txt = GetText( mMenuItem.DropDownItems[i].Name + ".Text" );

                // Language menu entries get the language's own name appended in parentheses,
                // unless the translation already contains it, so each entry also shows that name
                // whatever the current UI language is. When no translation exists, Txt becomes
                // just the suffix: "" becomes " (English)", and that non-empty value still
                // replaces the item text.
                if( mMenuItem.DropDownItems[i].Name == "mi_Lang_Arabic" ) { if( !Txt.Contains( "(العربية)" ) ) { Txt += " (العربية)"; } }
                else if( mMenuItem.DropDownItems[i].Name == "mi_Lang_Bulgarian" ) { if( !Txt.Contains( "(български)" ) ) { Txt += " (български)"; } }
                else if( mMenuItem.DropDownItems[i].Name == "mi_Lang_Chs" ) { if( !Txt.Contains( "(简体中文)" ) ) { Txt += " (简体中文)"; } }
                else if( mMenuItem.DropDownItems[i].Name == "mi_Lang_Cht" ) { if( !Txt.Contains( "(繁體中文)" ) ) { Txt += " (繁體中文)"; } }
                else if( mMenuItem.DropDownItems[i].Name == "mi_Lang_Croation" ) { if( !Txt.Contains( "(Croation)" ) ) { Txt += " (Croation)"; } }
                else if( mMenuItem.DropDownItems[i].Name == "mi_Lang_Czech" ) { if( !Txt.Contains( "(český)" ) ) { Txt += " (český)"; } }
                else if( mMenuItem.DropDownItems[i].Name == "mi_Lang_English" ) { if( !Txt.Contains( "(English)" ) ) { Txt += " (English)"; } }
                else if( mMenuItem.DropDownItems[i].Name == "mi_Lang_Finland" ) { if( !Txt.Contains( "(suomi)" ) ) { Txt += " (suomi)"; } }
                else if( mMenuItem.DropDownItems[i].Name == "mi_Lang_French" ) { if( !Txt.Contains( "(Française)" ) ) { Txt += " (Française)"; } }
                else if( mMenuItem.DropDownItems[i].Name == "mi_Lang_German" ) { if( !Txt.Contains( "(Deutsch)" ) ) { Txt += " (Deutsch)"; } }
                else if( mMenuItem.DropDownItems[i].Name == "mi_Lang_Hungarian" ) { if( !Txt.Contains( "(Magyar)" ) ) { Txt += " (Magyar)"; } }
                else if( mMenuItem.DropDownItems[i].Name == "mi_Lang_Italy" ) { if( !Txt.Contains( "(Italia)" ) ) { Txt += " (Italia)"; } }
                else if( mMenuItem.DropDownItems[i].Name == "mi_Lang_Japan" ) { if( !Txt.Contains( "(日本語)" ) ) { Txt += " (日本語)"; } }
                else if( mMenuItem.DropDownItems[i].Name == "mi_Lang_Korean" ) { if( !Txt.Contains( "(한국의)" ) ) { Txt += " (한국의)"; } }
                else if( mMenuItem.DropDownItems[i].Name == "mi_Lang_Persian" ) { if( !Txt.Contains( "(Persian)" ) ) { Txt += " (Persian)"; } }
                else if( mMenuItem.DropDownItems[i].Name == "mi_Lang_Polish" ) { if( !Txt.Contains( "(polski)" ) ) { Txt += " (polski)"; } }
                else if( mMenuItem.DropDownItems[i].Name == "mi_Lang_Portuguese" ) { if( !Txt.Contains( "(Português)" ) ) { Txt += " (Português)"; } }
                else if( mMenuItem.DropDownItems[i].Name == "mi_Lang_Romanian" ) { if( !Txt.Contains( "(român)" ) ) { Txt += " (român)"; } }
                else if( mMenuItem.DropDownItems[i].Name == "mi_Lang_Russian" ) { if( !Txt.Contains( "(Pусский)" ) ) { Txt += " (Pусский)"; } }
                else if( mMenuItem.DropDownItems[i].Name == "mi_Lang_Serbian" ) { if( !Txt.Contains( "(Serbian)" ) ) { Txt += " (Serbian)"; } }
                else if( mMenuItem.DropDownItems[i].Name == "mi_Lang_Slovenian" ) { if( !Txt.Contains( "(Slovenian)" ) ) { Txt += " (Slovenian)"; } }
                else if( mMenuItem.DropDownItems[i].Name == "mi_Lang_Spanish" ) { if( !Txt.Contains( "(Español)" ) ) { Txt += " (Español)"; } }
                else if( mMenuItem.DropDownItems[i].Name == "mi_Lang_Thai" ) { if( !Txt.Contains( "(ภาษาไทย)" ) ) { Txt += " (ภาษาไทย)"; } }
                else if( mMenuItem.DropDownItems[i].Name == "mi_Lang_Turkey" ) { if( !Txt.Contains( "(Türkiye)" ) ) { Txt += " (Türkiye)"; } }

                if( !string.IsNullOrEmpty( Txt ) )
                {
                    mMenuItem.DropDownItems[i].Text = Txt;
                }

                if( mMenuItem.DropDownItems[i] is System.Windows.Forms.ToolStripMenuItem )
                {
                    //继续翻译 ToolStripMenuItem内包含的ToolStripMenuItemControl 和 ButtonControl，否则内包的控制无法只能保持原文
                    SetText_ToolStripMenuItem( ( System.Windows.Forms.ToolStripMenuItem )mMenuItem.DropDownItems[i] );
                }
            }
        }

        /// <summary>
        /// This method is public, so it can be called for a context menu on its own. Its items are
        /// handled like those of a menu strip, with menu items recursing into their drop-downs.
        /// </summary>
        public void SetText_ContextMenuStrip( System.Windows.Forms.ContextMenuStrip mContextMenuStrip )
        {
            for( int i = 0 ; i < mContextMenuStrip.Items.Count ; i++ )
            {
                string Txt = GetText( mContextMenuStrip.Items[i].Name + ".Text" );

                if( !string.IsNullOrEmpty( Txt ) )
                {
                    mContextMenuStrip.Items[i].Text = Txt;
                }

                if( mContextMenuStrip.Items[i] is System.Windows.Forms.ToolStripMenuItem )
                {
                    SetText_ToolStripMenuItem( ( System.Windows.Forms.ToolStripMenuItem )mContextMenuStrip.Items[i] );
                }
            }
        }
        #endregion

        /// <summary>
        /// The lookup first uses the current UI culture with the ResourceManager's usual fallback,
        /// then en-US explicitly, so callers only need an IsNullOrEmpty test. For example,
        /// "btnSend.Text" missing for the current culture but present in English returns the
        /// English text.
        /// </summary>
        private string GetText( string ResxName )
        {
            string Txt;

            Txt = this.rm.GetString( ResxName );

            //1:先用目前的語系去Resource.resx中找翻譯，如有就回傳
            if( !string.IsNullOrEmpty( Txt ) ) return Txt;

            //2:在目前語系的語系包中找不到翻譯，就再去用英文去Resource.resx中找翻譯，如有就回傳
            Txt = this.rm.GetString( ResxName, CultureInfo_Eng );
            if( !string.IsNullOrEmpty( Txt ) ) return Txt;

            //3:再找不到就回傳空字串
            return "";
        }
    }


}
