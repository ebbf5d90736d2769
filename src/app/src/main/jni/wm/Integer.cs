internal class Integer
{
}
