/*
 * Flow document that overrides its own enabled check to always report true.
 */
using System.Windows.Documents;

namespace Sytazo.DordaVan.Controls;

public class EnabledFlowDocument : FlowDocument
{
    protected override bool IsEnabledCore => true;
}
