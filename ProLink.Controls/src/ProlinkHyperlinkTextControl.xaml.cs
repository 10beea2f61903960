/*
 * Builds one line of mixed plain text and links from a definition's children. Each static text
 * child becomes a localized Run with an optional weight and size, and each hyperlink child becomes
 * a Hyperlink that either launches a use case or hands an absolute address to Process.Start. A
 * space Run follows every child. Initialize also applies the definition's margin and width to
 * txtWithHyperLink.
 */
using ProLink.Core;
using ProLink.Core.UI;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Diagnostics;
using NLog;

namespace ProLink.Controls
{
    public partial class ProlinkHyperlinkTextControl : ProLinkDataControl
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        public ProlinkHyperlinkTextControl()
        {
            this.InitializeComponent();
        }

        public override void Initialize()
        {
            //if the text control tag specifies margins use them, otherwise use the default          
            if (!string.IsNullOrWhiteSpace(Definition.Margin))
            {
                // The margin needs four comma-separated numbers in left, top, right, bottom order.
                // A given margin goes on the inner text element, while the default in the else
                // branch goes on the whole control.
                var marginParams = Definition.Margin.Split(',');

                txtWithHyperLink.Margin = new Thickness(Convert.ToDouble(marginParams[0]), Convert.ToDouble(marginParams[1]), Convert.ToDouble(marginParams[2]), Convert.ToDouble(marginParams[3]));                
            }
            else
            {
                this.Margin = new Thickness(-1, 5, 0, 5);
            }                     
            
            // the definition should always exist, but check it before use
            if (Definition != null)
            {
                // -1 means no width was given, so the text element keeps its own sizing.
                if(Definition.Width != -1)
                { 
                    txtWithHyperLink.Width = (double)Definition.Width;
                }

                // iterate through the children in the definition
                foreach (ControlDefinition e in Definition.Children)
                {
                    // Children are handled by type, and any other definition type adds only the
                    // trailing space.
                    if (e is StaticTextBlockDefinition)
                    {
                        var element = e as StaticTextBlockDefinition;

                        var text = new Run(Context.ResourceProvider.GetString(element.Label));
                        // Only these three weight names are applied; any other value leaves the
                        // Run with its inherited weight.
                        switch (element.FontWeight)
                        {
                            case "Normal":
                                text.FontWeight = FontWeights.Normal;
                                break;
                            case "SemiBold":
                                text.FontWeight = FontWeights.SemiBold;
                                break;
                            case "Bold":
                                text.FontWeight = FontWeights.Bold;
                                break;
                        }

                        // A zero or negative size leaves the inherited font size.
                        if(element.FontSize > 0)
                        {
                            text.FontSize = element.FontSize;
                        }

                        txtWithHyperLink.Inlines.Add(text);
                    }
                    else if (e is ProLinkHyperLinkDefinition)
                    {
                        // The label sits in a TextBlock inside the Hyperlink and is resolved
                        // through the resource provider, like static text.
                        var hyperLink = new Hyperlink();
                        var txtLink = new TextBlock();
                        var ProlinkHyperlinkDefinition = e as ProLinkHyperLinkDefinition;
                        txtLink.Text = Context.ResourceProvider.GetString(ProlinkHyperlinkDefinition.Label);
                        
                        // Without a NavigateUrl the link is shown but does nothing when clicked.
                        if (ProlinkHyperlinkDefinition.NavigateUrl != null)
                        {
                            if(ProlinkHyperlinkDefinition.IsLocal == true)
                            {
                                // A local link treats NavigateUrl as a use case name and launches
                                // it through the DeviceWidget's use case controller at click time.
                                hyperLink.Click += (s, eArgs) =>
                                {
                                    DeviceWidget.Context.UseCaseController.LaunchUseCase(ProlinkHyperlinkDefinition.NavigateUrl);
                                };
                            }
                            else { 
                                try
                                {
                                    // The Uri constructor accepts only absolute addresses; a
                                    // relative or malformed value throws, is logged, and leaves
                                    // the link without a click action.
                                    hyperLink.NavigateUri = new Uri(ProlinkHyperlinkDefinition.NavigateUrl);

                                    hyperLink.Click += (s, eArgs) =>
                                    {
                                        // The click hands the stored address to Process.Start.
                                        Process.Start(hyperLink.NavigateUri.ToString());
                                    };
                                }
                                catch(Exception ex)
                                {
                                    log.Error("Couldn't load the url to hyperlink control " + ex.Message);
                                }
                            }                            
                        }
                        

                        hyperLink.Inlines.Add(txtLink);
                        // add the text block to the static text control
                        txtWithHyperLink.Inlines.Add(hyperLink);
                    }
                    // A space follows every child, the last one included, so the text "Read"
                    // followed by the link "manual" renders as "Read manual " with a trailing
                    // space.
                    var Spaceblock = new Run(" ");
                    txtWithHyperLink.Inlines.Add(Spaceblock);

                }
            }
        }
    }
}
