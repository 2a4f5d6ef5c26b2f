namespace XmlConfig
{
}
