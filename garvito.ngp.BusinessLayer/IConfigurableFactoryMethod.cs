using System.ComponentModel;
namespace garvito.ngp.BusinessLayer
{
	/// <summary>
	/// Праметры фабричного метода конфигурирования
	/// </summary>
	/// <typeparam name="T">Тип создаваемого объекта. Должен имплементировать IComponent</typeparam>
	public interface IConfigurableFactoryMethod<T> where T : IComponent
	{
		/// <summary>
		/// Получение идентификатора объекта
		/// </summary> 
		new string Id { get; set; }
		/// <summary>
		/// Получение имени объекта
		/// </summary>
		new string Name { get; set; }
		/// <summary>
		/// Получение настроек создаваемого объекта
		/// </summary>
		Drarerex.Ngp.BusinessLayer.Configuration.ISettings CreateParameters { get; }
		/// <summary>
		/// Создание объекта
		/// </summary>
		T Create();
		/// <summary>
		/// Создание объекта
		/// </summary>
        T Create(ComponentCreationParameters callback);
		/// <summary>
		/// Флаги
		/// </summary>
		Drarerex.Ngp.BusinessLayer.Configuration.UnitCreationFlags CreationFlags { get; }
	}
}
