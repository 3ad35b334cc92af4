/*
 * Log messages in Russian; the first is a format string with a {0} placeholder.
 */
namespace Common.Net
{
	internal static class Vacab
	{
		//Сообщения вешающиеся в лог файл
		public static string recivedGetDBStringFormClient = "Получен запрос на передачу параметров подключения к БД от клиента [{0}]";
		public static string netErrorAccure = "Ошибка сетевого взаимодействия";
		public static string serverElementError = "Ошибка при обработке входящего сообщения";

	}

}
