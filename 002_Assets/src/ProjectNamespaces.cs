// Namespaces of the game that its files name in a using directive; the classes they held are not part of this code.
namespace GameDataEnum { }
namespace ValraLix { }
namespace Standard { }
namespace MasterDataTable { }
namespace JsonParser { }
namespace TownData { }
