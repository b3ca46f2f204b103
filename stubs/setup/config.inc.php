<?php
// Stand-in for the phpMyAdmin settings that ship beside the setup.
$cfg['Servers'][1]['host'] = 'localhost';
