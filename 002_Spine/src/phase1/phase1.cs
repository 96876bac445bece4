namespace phase1
{
}
