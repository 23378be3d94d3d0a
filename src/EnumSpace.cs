namespace EnumSpace
{
}
