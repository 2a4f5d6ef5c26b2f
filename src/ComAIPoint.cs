/*
 * AI component for point units that adds nothing to ComAIUnit.
 */
using XmlConfig;
using UnityEngine;

public class ComAIPoint : ComAIUnit
{
    public ComAIPoint()
    {
    }
}
