# Stand-in for the updater script of the program this launcher ships with, which is not in this
# source: it updates nothing and only records that it ran, writing its working folder to updater.log.
"L2Updater.ps1 stand-in ran in $((Get-Location).Path)" | Set-Content updater.log
