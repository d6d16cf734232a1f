namespace TurboVUi
{
}
