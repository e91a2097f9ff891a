/*
 * Empty entity type that implements IEntity and adds no members.
 */
namespace EvroVo.Domain.Models
{
    public class Entity : IEntity
    {
        public Entity()
        {

        }
    }
}
