/*
 * AI component for item units that adds nothing to ComAIUnit.
 */
using XmlConfig;
using UnityEngine;

public class ComAIItem : ComAIUnit
{
    public ComAIItem()
    {
    }
}
