// The namespace that DeathStone, ObjectKick and Slots import; Entity and its kin stand in the global namespace.
namespace Entities
{
}
