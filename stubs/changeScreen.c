/* Stand-in for the helper changeScreen.exe, which turns the screen with the G-sensor that this
   machine lacks: it runs until it is ended, nothing more. */
#include <unistd.h>

int main(void)
{
    for (;;)
        pause();
}
