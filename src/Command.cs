namespace Command
{
}
